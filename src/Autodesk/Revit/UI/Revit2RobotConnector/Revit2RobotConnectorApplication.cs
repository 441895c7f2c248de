/*
 * Hosts a named-pipe service while Revit runs and turns each transfer request into a raised
 * external event, so the work happens when Revit executes the event, not inside the pipe call.
 * Request inputs go into the shared handler's fields, while the caller's callback channel and the
 * loaded transfer assembly go into static fields. If startup fails, host stays null and the add-in
 * still loads without the service.
 */
using System;
using Autodesk.Revit.UI;
using System.Reflection;
using System.ServiceModel;
using System.IO;
using REX.DRevit2Robot;


namespace Autodesk.Revit.UI.Revit2RobotConnector
{
  class Revit2RobotConnectorApplication : IExternalApplication
  {
    ServiceHost host;

    public static Revit2RobotExternalEventHandler externalEventHandler;
    public static ExternalEvent externalEvent;
    public static IRobotSnifferCallback callback;
    public static System.Reflection.Assembly r2r;

    public Result OnStartup(UIControlledApplication application)
    {
      try
      {
        externalEventHandler = new Revit2RobotExternalEventHandler();
        externalEvent = ExternalEvent.Create(externalEventHandler);
        host = new ServiceHost(typeof(RobotSniffer), new Uri("net.pipe://localhost/95719A76-57DF-4281-8017-D22A7D29D961"));
        NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
        // About 1 GB limits and 24-hour timeouts let large SMX payloads and long transfers fit
        // within the binding.
        binding.MaxBufferPoolSize = 1000000000;
        binding.MaxBufferSize = 1000000000;
        binding.MaxReceivedMessageSize = 1000000000;
        binding.SendTimeout = new TimeSpan(24, 0, 0);
        binding.ReceiveTimeout = new TimeSpan(24, 0, 0);
        host.AddServiceEndpoint(typeof(IRobotSniffer), binding, "ADSKRevit2RobotConnector" + SMXAssemblyResolver.REX_DedicatedVersionName);
        host.Open();
      }
      catch(Exception)
      {
        host = null;
      }
      return Result.Succeeded;
    }

    public Result OnShutdown(UIControlledApplication application)
    {
      try
      {
        if (host != null)
        {
          host.Abort();
          host.Close();
        }
      }
      catch(Exception)
      { }
      return Result.Succeeded;
    }

    /// <summary>
    /// Set by Cancel, cleared by each new request, and read by both the handler and the observer.
    /// </summary>
    public static bool Cancelled = false;

    // A transfer assembly is loaded only from the transfer toolkit's own folder
    static void CheckTransferFolder(string assemblyPath)
    {
      if (!string.Equals(Path.GetDirectoryName(Path.GetFullPath(assemblyPath)), Path.GetDirectoryName(typeof(RobotTransferRVT).Assembly.Location), StringComparison.OrdinalIgnoreCase))
        throw new Exception("transfer.assembly.outside.folder");
    }

    public static void RunTransfer(string strSMX, string transferSettings, string assemblyPath)
    {
      // An out-of-folder path throws here, before anything is loaded or raised.
      CheckTransferFolder(assemblyPath);
      r2r = System.Reflection.Assembly.LoadFrom(assemblyPath);
      callback = OperationContext.Current.GetCallbackChannel<IRobotSnifferCallback>();
      Cancelled = false;
      // These are set before Raise because the handler reads them only when Revit runs it, and a
      // later request overwrites them.
      externalEventHandler.strInSMX = strSMX;
      externalEventHandler.strSettings = transferSettings;
      externalEventHandler.isEpilog = false;
      externalEvent.Raise();
    }

    public static void RunEpilog(string strSMX, string transferSettings, string assemblyPath)
    {
      CheckTransferFolder(assemblyPath);
      r2r = System.Reflection.Assembly.LoadFrom(assemblyPath);
      callback = OperationContext.Current.GetCallbackChannel<IRobotSnifferCallback>();
      Cancelled = false;
      externalEventHandler.strInSMX = strSMX;
      externalEventHandler.strSettings = transferSettings;
      // This is the only difference from RunTransfer, and the flag is read on the export path
      // only.
      externalEventHandler.isEpilog = true;
      externalEvent.Raise();
    }
  }
}
