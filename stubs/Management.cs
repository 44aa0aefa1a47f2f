// Stand-in for System.Management (WMI) as the program uses it: the Win32_Service class's
// StartMode property and ChangeStartMode method, working on the table of ServiceTable.cs.
using System;
using System.Collections.Generic;
using System.ServiceProcess;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class InvokeMethodOptions
    {
    }

    public class ManagementPath
    {
        public string Server { get; set; }
        public string NamespacePath { get; set; }
        public string RelativePath { get; set; }
    }

    public class PropertyData
    {
        public object Value { get; set; }
    }

    /// <summary>
    /// A set of named values, such as a method's parameters; names are matched ignoring case, as
    /// WMI does.
    /// </summary>
    public class ManagementBaseObject
    {
        public Dictionary<string, PropertyData> Properties = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
            set { Properties[propertyName].Value = value; }
        }
    }

    /// <summary>
    /// A Win32_Service instance, named by a relative path of the form Win32_Service.Name='NAME'.
    /// </summary>
    public class ManagementObject
    {
        /// <summary>
        /// The values that ChangeStartMode takes, and the start modes that it stores for them.
        /// </summary>
        private static readonly Dictionary<string, string> startModes = new Dictionary<string, string>
        {
            { "Boot", "Boot" }, { "System", "System" }, { "Automatic", "Auto" }, { "Manual", "Manual" }, { "Disabled", "Disabled" }
        };

        private string keyName;

        public ManagementObject(ManagementPath path)
        {
            int start = path.RelativePath.IndexOf('\'') + 1;
            keyName = path.RelativePath.Substring(start, path.RelativePath.LastIndexOf('\'') - start);
        }

        public object GetPropertyValue(string propertyName)
        {
            if (propertyName != "StartMode")
                throw new ManagementException("Not found");
            return Row(ServiceTable.Read())[ServiceTable.StartMode];
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            ManagementBaseObject inParams = new ManagementBaseObject();
            inParams.Properties["StartMode"] = new PropertyData();
            return inParams;
        }

        /// <summary>
        /// ChangeStartMode stores a start mode that it takes and returns 0; for any other value it
        /// leaves the table as it is and returns 21, invalid parameter.
        /// </summary>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParams, InvokeMethodOptions options)
        {
            if (methodName != "ChangeStartMode")
                throw new ManagementException("Method not found");
            List<string[]> rows = ServiceTable.Read();
            string[] row = Row(rows);
            string mode;
            uint returnValue = 21;
            if (startModes.TryGetValue(inParams["StartMode"] as string ?? "", out mode))
            {
                row[ServiceTable.StartMode] = mode;
                ServiceTable.Write(rows);
                returnValue = 0;
            }
            ManagementBaseObject outParams = new ManagementBaseObject();
            outParams.Properties["ReturnValue"] = new PropertyData();
            outParams["ReturnValue"] = returnValue;
            return outParams;
        }

        private string[] Row(List<string[]> rows)
        {
            string[] row = ServiceTable.Find(rows, keyName);
            if (row == null)
                throw new ManagementException("Not found");
            return row;
        }
    }
}
