// Stand-in for System.ServiceProcess.ServiceController of the Windows service control manager:
// only the members that the program calls, working on the table of ServiceTable.cs.
using System;
using System.Collections.Generic;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public class TimeoutException : SystemException
    {
        public TimeoutException(string message) : base(message)
        {
        }
    }

    public class ServiceController
    {
        public string ServiceName { get; set; }

        /// <summary>
        /// The table describes this machine only, so the name is kept and not used.
        /// </summary>
        public string MachineName { get; set; }

        public string DisplayName
        {
            get { return Row()[ServiceTable.DisplayName]; }
        }

        public ServiceControllerStatus Status
        {
            get { return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), Row()[ServiceTable.Status]); }
        }

        public bool CanStop
        {
            get { return bool.Parse(Row()[ServiceTable.CanStop]); }
        }

        public bool CanPauseAndContinue
        {
            get { return bool.Parse(Row()[ServiceTable.CanPauseAndContinue]); }
        }

        public static ServiceController[] GetServices()
        {
            List<ServiceController> services = new List<ServiceController>();
            foreach (string[] row in ServiceTable.Read())
            {
                ServiceController service = new ServiceController();
                service.ServiceName = row[0];
                services.Add(service);
            }
            return services.ToArray();
        }

        /// <summary>
        /// Every member reads the table afresh, so no state is cached to drop here.
        /// </summary>
        public void Refresh()
        {
        }

        public void Start()
        {
            Change(row => row[ServiceTable.Status] == "Stopped" && row[ServiceTable.StartMode] != "Disabled",
                ServiceControllerStatus.Running, "Cannot start service {0} on computer '.'.");
        }

        public void Stop()
        {
            Change(row => (row[ServiceTable.Status] == "Running" || row[ServiceTable.Status] == "Paused") && bool.Parse(row[ServiceTable.CanStop]),
                ServiceControllerStatus.Stopped, "Cannot stop {0} service on computer '.'.");
        }

        public void Pause()
        {
            Change(row => row[ServiceTable.Status] == "Running" && bool.Parse(row[ServiceTable.CanPauseAndContinue]),
                ServiceControllerStatus.Paused, "Cannot pause {0} service on computer '.'.");
        }

        public void Continue()
        {
            Change(row => row[ServiceTable.Status] == "Paused",
                ServiceControllerStatus.Running, "Cannot resume {0} service on computer '.'.");
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.Now + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.Now >= end)
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
            }
        }

        private string[] Row()
        {
            return Find(ServiceTable.Read());
        }

        private string[] Find(List<string[]> rows)
        {
            string[] row = ServiceTable.Find(rows, ServiceName);
            if (row == null)
                throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
            return row;
        }

        /// <summary>
        /// Moves the service to status when allowed says its row permits it, else throws with the
        /// failure message.
        /// </summary>
        private void Change(Predicate<string[]> allowed, ServiceControllerStatus status, string failure)
        {
            List<string[]> rows = ServiceTable.Read();
            string[] row = Find(rows);
            if (!allowed(row))
                throw new InvalidOperationException(string.Format(failure, ServiceName));
            // The status jumps straight to its end state, whereas the real ServiceController only
            // sends the request and the service passes through a pending status such as
            // StartPending or StopPending; here WaitForStatus therefore returns on its first
            // check.
            row[ServiceTable.Status] = status.ToString();
            ServiceTable.Write(rows);
        }
    }
}
