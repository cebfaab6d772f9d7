/*
 * Publishes or removes a geoprocessing service on ArcGIS Server through its server-object admin
 * API, from a COM-visible class that an installer can call. Each public operation strips null
 * characters from its string arguments, binds the runtime and checks the server license. It then
 * connects through ConnectAGS, which may prompt for credentials, and works on the service
 * configuration. A finally block releases the COM objects and shuts licensing down. Failures are
 * not thrown to the caller: AddToErrors appends each one to the Errors text and writes it to the
 * event log, and an "ABORT" entry tells CreateGPService that the user cancelled.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.Server;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.ADF.Connection.AGS;
using ESRI.ArcGIS.ADF;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace PublishTbx
{
    /// <summary>
    /// The shared library that will accomplish all of the work 
    /// for publishing a GP Service to ArcGIS Server; 
    /// exposed to COM so it can be called from within the windows installer during setup.
    /// </summary>
    [ComVisible(true)]
    [Guid("6e6cce4c-9ec2-40a5-9c48-aa7e34d4036d")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("PublishTbx.PublishService")]
    public class PublishService
    {
        /// <summary>
        /// Accumulates every message passed to AddToErrors, one per line, and is not cleared
        /// between calls, so repeated calls on one instance keep earlier text. CreateGPService also
        /// searches it for the ABORT marker.
        /// </summary>
        private string _sErrors = string.Empty;

        /// <summary>
        /// Set from each public call's bSilent argument. ConnectAGS reads this field, not its own
        /// bSilent parameter, to decide whether dialogs may be shown.
        /// </summary>
        private bool _bSilent = false;

        public string Errors
        {
            get { return _sErrors; }
        }

        #region Overloads/Wrapper Methods
        /// <summary>
        /// Installer entry point that takes every argument as a string. UI level "2" means silent,
        /// and a null usage timeout becomes 600. Returns the accumulated error text, which is empty
        /// when nothing was recorded.
        /// </summary>
        public string PublishGPServiceFromMSI(string serverName, string serviceName, 
            string sFilePath, string sAgsRootDir, string virtualOutputDir, string sUser, 
            string sPwd, string sExecutionType, string sUILevel, string sUsageTimeout)
        {
            string sExec = "Asynchronous";
            bool bSilent;

            // The test passes only when the first character is 's' after lowercasing: "Sync"
            // becomes Synchronous, while "Asynchronous" has its s at index 1 and stays
            // asynchronous.
            if (sExecutionType.ToLower().IndexOf('s') == 0)
            {
                sExec = "Synchronous";
            }

            bSilent = false;
            if (sUILevel == "2") bSilent = true;

            if (sUsageTimeout == null) sUsageTimeout = "600";

            CreateGPService(serverName, serviceName,
               sFilePath, sAgsRootDir, virtualOutputDir, sUser, sPwd, sExec, bSilent, sUsageTimeout);

            return _sErrors;
        }
        #endregion

        #region Main Public Methods
        /// <summary>
        /// Creates and starts a pooled GPServer configuration for the toolbox at sFilePath. It
        /// returns early with a recorded message when the license is unavailable, the connection
        /// fails or is cancelled, or a service with that name already exists.
        /// </summary>
        public void CreateGPService(string serverName, string serviceName, 
            string sFilePath, string sAgsRootDir, string virtualOutputDir, string sUser, 
            string sPwd, string sExecutionType, bool bSilent, string sUsageTimeout)
        {
            IServerObjectAdmin3 pSoAdmin = null;
            IServerObjectConfiguration3 pConfig = null;
            IAoInitialize pInit = null;

            _bSilent = bSilent;

            try
            {
                // Removes null characters so that names and paths compare and combine as expected.
                // These five arguments are required: a null value throws inside CleanPaddedNulls
                // and is reported by the outer catch.
                serverName = CleanPaddedNulls(serverName);
                serviceName = CleanPaddedNulls(serviceName);
                sFilePath = CleanPaddedNulls(sFilePath);
                sAgsRootDir = CleanPaddedNulls(sAgsRootDir);
                virtualOutputDir = CleanPaddedNulls(virtualOutputDir);

                // User and password are optional and are cleaned only when present. Empty values
                // make ConnectAGS try a connection without credentials first.
                if (!string.IsNullOrEmpty(sUser)) sUser = CleanPaddedNulls(sUser);
                if (!string.IsNullOrEmpty(sPwd)) sPwd = CleanPaddedNulls(sPwd);

                // The runtime must be bound to the Server product before AoInitialize or any other
                // ArcObjects class is created.
                ESRI.ArcGIS.RuntimeManager.Bind(ESRI.ArcGIS.ProductCode.Server); 
                pInit = new AoInitializeClass();
                esriLicenseProductCode eLicense = esriLicenseProductCode.esriLicenseProductCodeArcServer;
                               
                // Only an available status continues. Any other status records an error and
                // returns, and the finally block still shuts down pInit.
                if (pInit.IsProductCodeAvailable(eLicense) == esriLicenseStatus.esriLicenseAvailable)
                {
                    pInit.IsProductCodeAvailable(eLicense);
                }
                else
                {
                    AddToErrors("ArcGIS Server license not available!");
                    return;
                }

                pSoAdmin = ConnectAGS(serverName, sUser, sPwd, bSilent) as IServerObjectAdmin3;
                // ConnectAGS records "ABORT" when the user cancels, and this returns without
                // adding a second message. A bypass records its own message and then also reaches
                // the null check below, which adds another.
                if (pSoAdmin == null && _sErrors.Contains("ABORT"))
                {
                    //Connection attempt was cancelled. Abort entire publishing process.
                    return;
                }

                if (pSoAdmin == null)
                {
                    AddToErrors("GP Service not created! ServerObjectAdmin is null.");
                    return;
                }

                // Spaces become underscores, so "My Tool" becomes "My_Tool". That name is used for
                // the existence check, the configuration name and the description.
                serviceName = CleanServiceName(serviceName);

                if (Exists(serviceName, pSoAdmin))
                {
                    AddToErrors("Service " + serviceName + " already exists!");
                    return;
                }

                // The configuration exists only locally until AddConfiguration is called. The
                // settings below give a pool of one to two instances, one instance per container
                // and low isolation.
                pConfig = pSoAdmin.CreateConfiguration() as IServerObjectConfiguration3;
                pConfig.Name = serviceName;
                pConfig.TypeName = "GPServer";

                pConfig.IsPooled = true;

                pConfig.MinInstances = 1;
                pConfig.MaxInstances = 2;

                pConfig.WaitTimeout = 60;
                // Convert.ToInt32 throws on non-numeric text, and the outer catch records it. A
                // null string converts to 0.
                pConfig.UsageTimeout = Convert.ToInt32(sUsageTimeout);
                pConfig.IdleTimeout = 1800;
                pConfig.StartupTimeout = 300;

                pConfig.Description = serviceName;

                pConfig.IsolationLevel = esriServerIsolationLevel.esriServerIsolationLow;
                pConfig.StartupType = esriStartupType.esriSTAutomatic;

                pConfig.CleanupTimeout = 30;
                pConfig.InstancesPerContainer = 1;

                //
                // Set service properties
                //

                IPropertySet pProps = pConfig.Properties;

                pProps.SetProperty("Toolbox", sFilePath);

                // Server-side paths are joined with Path.Combine under sAgsRootDir, while virtual
                // paths are joined with '/'. For example, root "D:\ags" gives "D:\ags\arcgisjobs",
                // and virtual "/out" gives "/out/arcgisjobs".
                pProps.SetProperty("JobsDirectory", 
                    System.IO.Path.Combine(sAgsRootDir, "arcgisjobs"));

                pProps.SetProperty("JobsVirtualDirectory", virtualOutputDir + "/arcgisjobs");

                pProps.SetProperty("OutputDir", 
                    System.IO.Path.Combine(sAgsRootDir, "arcgisoutput"));

                pProps.SetProperty("VirtualOutputDir", virtualOutputDir + "/arcgisoutput");

                // Receives "Synchronous" or "Asynchronous" when called through
                // PublishGPServiceFromMSI. Direct callers' text is passed through unchanged.
                pProps.SetProperty("ExecutionType", sExecutionType);
                
                pProps.SetProperty("MaximumRecords", "1000");
                pProps.SetProperty("ShowMessages", "true");

                pProps.SetProperty("LocalJobsDir", "false");

                //
                // Set service info
                //

                IPropertySet pInfoProps = pConfig.Info;
                // The Info property set is edited and then assigned back to the configuration, and
                // the recycle settings below follow the same pattern.
                pInfoProps.SetProperty("WebEnabled", "true");
                pInfoProps.SetProperty("WebCapabilities", null);
                pConfig.Info = pInfoProps;

                //
                // add a recycle schedule (recycles all instances at fixed interval)
                //

                IPropertySet pRecycleProps = pConfig.RecycleProperties;
                pRecycleProps.SetProperty("StartTime", "00:00");
                pRecycleProps.SetProperty("Interval", "86400");

                pConfig.RecycleProperties = pRecycleProps;

                //
                // create and start service instance
                //
                try
                {
                    // AddConfiguration registers the configuration, then StartConfiguration starts
                    // it using the name and type set above. A failure in either call is recorded
                    // with its own message. If Add succeeds but Start fails, the configuration
                    // stays registered.
                    pSoAdmin.AddConfiguration(pConfig);
                    pSoAdmin.StartConfiguration(pConfig.Name, pConfig.TypeName);
                }
                catch (Exception ex)
                {
                    AddToErrors("Error creating service! Error in Add and Start calls! " + ex.Message);
                    return;
                }

            }
            catch (Exception ex)
            {
                AddToErrors("Error creating service! " + ex.Message);
                return;
            }
            finally
            {
                // Runs on every return path, including the early ones. Exceptions from Shutdown
                // are swallowed so that cleanup does not replace an error already recorded.
                COMUtil.ReleaseObject(pConfig);
                COMUtil.ReleaseObject(pSoAdmin);
                if (pInit != null)
                {
                    try
                    {
                        pInit.Shutdown();
                    }
                    catch (Exception)
                    {
                    }
                }
                pInit = null;
            }
        }

        /// <summary>
        /// Stops and deletes the named service, starting with a connection that uses no
        /// credentials.
        /// </summary>
        public void RemoveGPService(string serverName, string serviceName, bool bSilent)
        {
            Stop(serverName, serviceName, true, bSilent);
        }

        /// <summary>
        /// Each shorter Stop overload forwards to the six-argument form, filling in empty user and
        /// password strings and silent = false where they are not given.
        /// </summary>
        public void Stop(string serverName, string serviceName, bool bDelete)
        {
            Stop(serverName, serviceName, bDelete, string.Empty, string.Empty, false);
        }

        public void Stop(string serverName, string serviceName, bool bDelete, bool bSilent)
        {
            Stop(serverName, serviceName, bDelete, string.Empty, string.Empty, bSilent);
        }

        public void Stop(string serverName, string serviceName, bool bDelete, string sUser, 
            string sPwd)
        {
            Stop(serverName, serviceName, bDelete, sUser, sPwd, false);
        }

        /// <summary>
        /// Stops the service when it exists and optionally deletes it. A missing service is not
        /// treated as an error, and nothing is recorded for it. User and password are cleaned
        /// unconditionally here, so they must not be null.
        /// </summary>
        public void Stop(string serverName, string serviceName, bool bDelete, string sUser, 
            string sPwd, bool bSilent)
        {
            IServerObjectAdmin3 pSoAdmin = null;
            IAoInitialize pInit = null;

            _bSilent = bSilent;

            try
            {
                serverName = CleanPaddedNulls(serverName);
                serviceName = CleanPaddedNulls(serviceName);

                sUser = CleanPaddedNulls(sUser);
                sPwd = CleanPaddedNulls(sPwd);

                ESRI.ArcGIS.RuntimeManager.Bind(ESRI.ArcGIS.ProductCode.Server);

                pInit = new AoInitializeClass();
                esriLicenseProductCode eLicense = esriLicenseProductCode.esriLicenseProductCodeArcServer;

                if (pInit.IsProductCodeAvailable(eLicense) == esriLicenseStatus.esriLicenseAvailable)
                {
                    pInit.IsProductCodeAvailable(eLicense);
                }
                else
                {
                    AddToErrors("ArcGIS Server license not available!");
                    return;
                }

                pSoAdmin = ConnectAGS(serverName, sUser, sPwd, bSilent) as IServerObjectAdmin3;
                // There is no separate ABORT check here, so a cancelled or bypassed connection
                // also adds this message.
                if (pSoAdmin == null)
                {
                    AddToErrors("GP Service not created! ServerObjectAdmin is null.");
                    return;
                }

                serviceName = CleanServiceName(serviceName);

                if (Exists(serviceName, pSoAdmin))
                {
                    // The service is stopped before it is deleted. The type name matches the
                    // TypeName that CreateGPService sets.
                    pSoAdmin.StopConfiguration(serviceName, "GPServer");
                    if (bDelete) pSoAdmin.DeleteConfiguration(serviceName, "GPServer");
                }

            }
            catch (Exception ex)
            {
                AddToErrors("Error creating service! " + ex.Message);
                return;
            }
            finally
            {
                COMUtil.ReleaseObject(pSoAdmin);
                if (pInit != null)
                {
                    try
                    {
                        pInit.Shutdown();
                    }
                    catch (Exception)
                    {
                    }
                }
                pInit = null;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Walks every configuration on the server and compares names case-insensitively through
        /// ToUpper, so "my_tool" matches "MY_TOOL". Each non-matching configuration is released
        /// before moving on. The match, or the final null, is released in finally along with the
        /// enumerator. Exceptions go to the caller's catch.
        /// </summary>
        private bool Exists(string serviceName, IServerObjectAdmin serverObjAdmin)
        {
            IServerObjectConfiguration3 pCfg = null;
            IEnumServerObjectConfiguration pEnumCfg = null;
            
            try
            {
                pEnumCfg = serverObjAdmin.GetConfigurations();

                pCfg = pEnumCfg.Next() as IServerObjectConfiguration3;

                while (pCfg != null)
                {
                    if (pCfg.Name.ToUpper() == serviceName.ToUpper()) 
                        return true;

                    COMUtil.ReleaseObject(pCfg);
                    pCfg = pEnumCfg.Next() as IServerObjectConfiguration3;

                }

                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                COMUtil.ReleaseObject(pCfg);
                COMUtil.ReleaseObject(pEnumCfg);
            }

        }

        /// <summary>
        /// Starts a connection with no credentials, which lets the full overload prompt for them
        /// when dialogs are allowed.
        /// </summary>
        private IServerObjectAdmin ConnectAGS(string sHost, bool bSilent)
        {
            return ConnectAGS(sHost, string.Empty, string.Empty, bSilent);
        }

        /// <summary>
        /// First tries a plain connection to sHost and ignores any failure. The loop then runs on
        /// three flags. bCredentials means a user or password is known. bTryCredentials requests
        /// one authenticated attempt on the current pass. bAskOnceMore marks that the single retry
        /// or prompt has been used. Returns the admin object, or null after a bypass, an ABORT or
        /// an error.
        /// </summary>
        private IServerObjectAdmin ConnectAGS(string sHost, string sUser, string sPwd, 
            bool bSilent)
        {
            //
            // Connect to host AGS
            //
            IServerObjectAdmin pSoAdmin = null;
            
            bool bCredentials = false;
            string sDomain = string.Empty;
            bool bAskOnceMore = false;
            bool bTryCredentials = false;
                       
            try
            {
                if (!string.IsNullOrEmpty(sUser) || !string.IsNullOrEmpty(sPwd))
                {
                    bCredentials = true;
                }

                IGISServerConnection pConn = new GISServerConnectionClass();
                try
                {
                    // A failed plain connection leaves pSoAdmin null, which sends the loop to an
                    // authenticated retry or to the prompt.
                    pConn.Connect(sHost);
                    pSoAdmin = pConn.ServerObjectAdmin;
                }
                catch (Exception)
                {
                }

                while (true)
                {
                    if (bTryCredentials)
                    {
                        bTryCredentials = false;

                        if (sUser.Contains("\\"))
                        {
                            sDomain = sUser;
                            sUser = sDomain.Substring(sDomain.IndexOf("\\") + 1);
                            sDomain = sDomain.Remove(sDomain.IndexOf("\\"));
                        }

                        Identity pIdent = new Identity(sUser, sPwd, sDomain);

                        // A failed authenticated connection is treated the same as no connection,
                        // so pSoAdmin stays null.
                        AGSServerConnection pAgs = null;
                        try
                        {
                            pAgs = new AGSServerConnection(sHost, pIdent);
                            pAgs.Connect();
                        }
                        catch (Exception)
                        {
                            pAgs = null;
                        }

                        if (pAgs != null) pSoAdmin = pAgs.ServerObjectAdmin;
                    }

                    // Reached when the single authenticated retry has failed and dialogs are
                    // allowed. OK records a bypass, and any other result records ABORT.
                    if (pSoAdmin == null && bCredentials && !_bSilent && bAskOnceMore)
                    {
                        //Either wrong credentials were given or they do not have the
                        //credentials to perform this operation.
                        string sMsg = "A connection to ArcGIS Server " + sHost + " could not be established!" +
                            Environment.NewLine + "Please make sure both the user " + sUser + " and the user running the" +
                            Environment.NewLine + "installation are members of the agsadmin group." + Environment.NewLine +
                            "Click OK to continue installation without publishing the GP Service." + Environment.NewLine +
                            "Click Cancel to abort this installation." + Environment.NewLine +
                            "Domain: " + sDomain;
                        string sTitle = "Connection Error to ArcGIS Server";
                        MessageBoxButtons buttons = MessageBoxButtons.OKCancel;

                        DialogResult result = MessageBox.Show(sMsg, sTitle, buttons, MessageBoxIcon.Exclamation);
                        if (result == DialogResult.Retry)
                        {
                            //Do Not recursively call, this will open another Connect dialog box.
                            bTryCredentials = true;
                            continue;
                        }
                        if (result == DialogResult.OK)
                        {
                            AddToErrors("Publishing of GPService bypassed by user.");
                            return null;

                        }
                        AddToErrors("ABORT");
                        return null;

                    }
                    // Shown only once, and only when no credentials were passed and dialogs are
                    // allowed. The dialog's user, password and host replace the current values.
                    // All three flags are then set so the next pass tries the new values, and a
                    // further failure reaches the message box above.
                    if (pSoAdmin == null && !bCredentials && !bAskOnceMore && !_bSilent)
                    {
                        //No credentials were provided;
                        //first time was not silent
                        GetCredentials pUserCred = new GetCredentials();
                        pUserCred.ShowDialog();
                        if (pUserCred.Canceled)
                        {
                            AddToErrors("ABORT");
                            return null;
                        }
                        if (pUserCred.Bypassed)
                        {
                            AddToErrors("Publishing of GPService bypassed by user.");
                            return null;
                        }
                        sUser = pUserCred.Username;
                        sPwd = pUserCred.Password;
                        sHost = pUserCred.Host;
                        pUserCred = null;
                        bAskOnceMore = true;
                        bCredentials = true;
                        bTryCredentials = true;
                        continue;
                    }
                    // Credentials were passed in but the plain connection failed, so one
                    // authenticated attempt is allowed without showing a dialog first.
                    if (pSoAdmin == null && bCredentials && !bAskOnceMore)
                    {
                        bAskOnceMore = true;
                        bTryCredentials = true;
                        continue;

                    }

                    // Reached after a successful connection, or when silent mode leaves no further
                    // options. In the silent case the result is null and nothing has been recorded
                    // here, so the caller adds its own message.
                    return pSoAdmin;
                }

            }
            catch (Exception ex)
            {
                AddToErrors("Error connecting to AGS! " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Removes every null character, not only trailing ones. A null argument throws.
        /// </summary>
        private string CleanPaddedNulls(string sVar)
        {
            sVar = sVar.Replace("\0", string.Empty);
            return sVar;
        }

        /// <summary>
        /// Appends the message followed by a newline, and also writes it as an Error entry in the
        /// Windows event log under the source "PublishService".
        /// </summary>
        private void AddToErrors(string sMsg)
        {
            _sErrors += sMsg + Environment.NewLine;
            EventLog.WriteEntry("PublishService", sMsg, EventLogEntryType.Error);
        }

        /// <summary>
        /// Only spaces are replaced; every other character is kept as it is.
        /// </summary>
        private string CleanServiceName(string sName)
        {
            return sName.Replace(" ", "_");
        }
        #endregion
    }
}
