/*
 * WCF service class behind the pipe endpoint. Each session gets its own instance and calls may run
 * concurrently, but all state lives in the static fields of the application class.
 */
using System;
using System.ServiceModel;

namespace Autodesk.Revit.UI.Revit2RobotConnector
{
  [System.ServiceModel.ServiceBehavior(InstanceContextMode = System.ServiceModel.InstanceContextMode.PerSession, ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Multiple)]
  class RobotSniffer : IRobotSniffer
  {
    public bool RevitIsSniffing()
    {
      // Any answer tells the client the endpoint is open.
      return true;
    }
    public void Cancel()
    {
      Revit2RobotConnectorApplication.Cancelled = true;
    }
    public void RunTransfer(string strSMX, string transferSettings, string assemblyPath)
    {
      try
      {
        Revit2RobotConnectorApplication.RunTransfer(strSMX, transferSettings, assemblyPath);
      }
      catch (Exception ex)
      {
        // Rethrown as a fault so the client sees the message text, e.g.
        // "transfer.assembly.outside.folder".
        throw new FaultException(ex.Message);
      }
    }
    public void RunEpilog(string strSMX, string transferSettings, string assemblyPath)
    {
      try
      {
        Revit2RobotConnectorApplication.RunEpilog(strSMX, transferSettings, assemblyPath);
      }
      catch (Exception ex)
      {
        throw new FaultException(ex.Message);
      }
    }
  }
}
