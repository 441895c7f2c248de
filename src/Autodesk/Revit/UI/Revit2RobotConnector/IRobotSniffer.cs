/*
 * Service contract for the pipe client: check that Revit is listening, start a transfer or its
 * epilog variant, or cancel; progress comes back through the callback contract.
 */
using System.ServiceModel;

namespace Autodesk.Revit.UI.Revit2RobotConnector
{
  [ServiceContract(CallbackContract = typeof(IRobotSnifferCallback))]
  interface IRobotSniffer
  {
    [OperationContract]
    bool RevitIsSniffing();

    [OperationContract]
    void RunTransfer(string strSMX, string transferSettings, string assemblyPath);

    [OperationContract]
    void RunEpilog(string strSMX, string transferSettings, string assemblyPath);

    [OperationContract]
    void Cancel();
  }
}
