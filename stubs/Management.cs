// Stand-in for the part of WMI (System.Management) that PrintControl uses. It answers the
// Win32_Printer query with one printer, the default: the stand-in printer, the folder that the
// environment variable PRINTER_SPOOL names, online while that folder exists.
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ObjectQuery
    {
        public string QueryString;

        public ObjectQuery(string query)
        {
            QueryString = query;
        }
    }

    public class PropertyData
    {
        public object Value;
    }

    public class PropertyDataCollection : Dictionary<string, PropertyData>
    {
    }

    public class ManagementObject
    {
        public PropertyDataCollection Properties = new PropertyDataCollection();

        public object this[string propertyName]
        {
            // An unknown name throws KeyNotFoundException here, where System.Management throws
            // ManagementException.
            get { return Properties[propertyName].Value; }
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    public class ManagementObjectSearcher
    {
        private ObjectQuery query;

        public ManagementObjectSearcher(ObjectQuery query)
        {
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            // Any other query text fails here, even valid WQL.
            if (query.QueryString != "SELECT * FROM Win32_Printer")
                throw new ManagementException("Invalid class");

            string spool = Environment.GetEnvironmentVariable("PRINTER_SPOOL");
            bool online = !String.IsNullOrEmpty(spool) && Directory.Exists(spool);
            ManagementObject printer = new ManagementObject();
            printer.Properties["Default"] = new PropertyData { Value = true };
            // Availability 3 running, 8 off line; PrinterStatus 3 idle, 7 offline
            printer.Properties["Availability"] = new PropertyData { Value = (ushort)(online ? 3 : 8) };
            printer.Properties["PrinterStatus"] = new PropertyData { Value = (ushort)(online ? 3 : 7) };
            return new ManagementObjectCollection { printer };
        }
    }
}
