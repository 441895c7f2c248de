/*
 * Calls back to the pipe client: progress text, start and finish notices, and yes/no confirmations
 * sent as an int.
 */
using System.ServiceModel;

namespace Autodesk.Revit.UI.Revit2RobotConnector
{
  interface IRobotSnifferCallback
  {
    [OperationContract]
    void Message(string mess);

    [OperationContract]
    void Started();

    [OperationContract]
    void Finished(string errorMessage, string strSMX);

    [OperationContract]
    bool Confirm(int observerConfirmationDesc);
  }
}
