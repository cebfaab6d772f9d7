// Stand-in for ArcGIS Server and its connections (ESRI.ArcGIS.Server, ESRI.ArcGIS.ADF,
// ESRI.ArcGIS.ADF.Connection.AGS), with only what 003_PublishTbx calls: one in-memory server object admin
// for the process, holding the configurations added to it.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Server
{
    public enum esriServerIsolationLevel
    {
        esriServerIsolationLow
    }

    public enum esriStartupType
    {
        esriSTAutomatic
    }

    public interface IServerObjectConfiguration3
    {
        string Name { get; set; }
        string TypeName { get; set; }
        bool IsPooled { get; set; }
        int MinInstances { get; set; }
        int MaxInstances { get; set; }
        int WaitTimeout { get; set; }
        int UsageTimeout { get; set; }
        int IdleTimeout { get; set; }
        int StartupTimeout { get; set; }
        string Description { get; set; }
        esriServerIsolationLevel IsolationLevel { get; set; }
        esriStartupType StartupType { get; set; }
        int CleanupTimeout { get; set; }
        int InstancesPerContainer { get; set; }
        IPropertySet Properties { get; }
        IPropertySet Info { get; set; }
        IPropertySet RecycleProperties { get; set; }
    }

    public interface IEnumServerObjectConfiguration
    {
        IServerObjectConfiguration3 Next();
    }

    public interface IServerObjectAdmin
    {
        IEnumServerObjectConfiguration GetConfigurations();
    }

    public interface IServerObjectAdmin3 : IServerObjectAdmin
    {
        IServerObjectConfiguration3 CreateConfiguration();
        void AddConfiguration(IServerObjectConfiguration3 config);
        void StartConfiguration(string name, string typeName);
        void StopConfiguration(string name, string typeName);
        void DeleteConfiguration(string name, string typeName);
    }

    public interface IGISServerConnection
    {
        void Connect(string machineName);
        IServerObjectAdmin ServerObjectAdmin { get; }
    }

    public class GISServerConnectionClass : IGISServerConnection
    {
        public IServerObjectAdmin ServerObjectAdmin { get; private set; }

        public void Connect(string machineName)
        {
            // In this stub, machineName is ignored and every connection gets the same process-wide
            // admin, so all connections share one set of configurations. The ArcGIS class instead
            // connects to the named server machine.
            ServerObjectAdmin = ServerObjectAdmin3.Instance;
        }
    }

    internal class ServerObjectConfiguration : IServerObjectConfiguration3
    {
        public string Name { get; set; }
        public string TypeName { get; set; }
        public bool IsPooled { get; set; }
        public int MinInstances { get; set; }
        public int MaxInstances { get; set; }
        public int WaitTimeout { get; set; }
        public int UsageTimeout { get; set; }
        public int IdleTimeout { get; set; }
        public int StartupTimeout { get; set; }
        public string Description { get; set; }
        public esriServerIsolationLevel IsolationLevel { get; set; }
        public esriStartupType StartupType { get; set; }
        public int CleanupTimeout { get; set; }
        public int InstancesPerContainer { get; set; }
        public IPropertySet Properties { get; } = new PropertySet();
        public IPropertySet Info { get; set; } = new PropertySet();
        public IPropertySet RecycleProperties { get; set; } = new PropertySet();
        public bool Started { get; set; }
    }

    internal class EnumServerObjectConfiguration : IEnumServerObjectConfiguration
    {
        private readonly IEnumerator<IServerObjectConfiguration3> _configs;

        public EnumServerObjectConfiguration(IEnumerable<IServerObjectConfiguration3> configs)
        {
            _configs = configs.GetEnumerator();
        }

        public IServerObjectConfiguration3 Next()
        {
            return _configs.MoveNext() ? _configs.Current : null;
        }
    }

    internal class ServerObjectAdmin3 : IServerObjectAdmin3
    {
        public static readonly ServerObjectAdmin3 Instance = new ServerObjectAdmin3();

        private readonly List<ServerObjectConfiguration> _configs = new List<ServerObjectConfiguration>();

        public IEnumServerObjectConfiguration GetConfigurations()
        {
            return new EnumServerObjectConfiguration(_configs.ToArray());
        }

        public IServerObjectConfiguration3 CreateConfiguration()
        {
            return new ServerObjectConfiguration();
        }

        public void AddConfiguration(IServerObjectConfiguration3 config)
        {
            _configs.Add((ServerObjectConfiguration)config);
        }

        public void StartConfiguration(string name, string typeName)
        {
            Find(name, typeName).Started = true;
        }

        public void StopConfiguration(string name, string typeName)
        {
            Find(name, typeName).Started = false;
        }

        public void DeleteConfiguration(string name, string typeName)
        {
            _configs.Remove(Find(name, typeName));
        }

        private ServerObjectConfiguration Find(string name, string typeName)
        {
            ServerObjectConfiguration config = _configs.Find(c => c.Name == name && c.TypeName == typeName);
            if (config == null)
                throw new ArgumentException("No configuration " + name + "." + typeName);
            return config;
        }
    }
}

namespace ESRI.ArcGIS.ADF
{
    /// <summary>
    /// The stand-in server takes any credentials, so they are not kept.
    /// </summary>
    public class Identity
    {
        public Identity(string userName, string password, string domain)
        {
        }
    }
}

namespace ESRI.ArcGIS.ADF.Connection.AGS
{
    public class AGSServerConnection
    {
        /// <summary>
        /// In this stub, host and identity are dropped. The ADF connection uses them to reach and
        /// log in to that server.
        /// </summary>
        public AGSServerConnection(string host, Identity identity)
        {
        }

        public ESRI.ArcGIS.Server.IServerObjectAdmin ServerObjectAdmin { get; private set; }

        public void Connect()
        {
            ServerObjectAdmin = ESRI.ArcGIS.Server.ServerObjectAdmin3.Instance;
        }
    }
}
