/*
 * Relays SMX transfer progress to the pipe client: messages as serialized text, cancellation from
 * the shared flag, and confirmations as their integer value.
 */
using Autodesk.SMX.Core;

namespace Autodesk.Revit.UI.Revit2RobotConnector
{
  class SMXObserver : IObserver
  {
    public void Message(Message message)
    {
      string xmlSmxMessage = Autodesk.SMX.Core.Message.SerializeToText(message);

      Revit2RobotConnectorApplication.callback.Message(xmlSmxMessage);
    }

    public bool ShouldContinue()
    {
      return !Revit2RobotConnectorApplication.Cancelled;
    }

    public bool Confirm(ObserverConfirmationDesc observerConfirmationDesc)
    {
      return Revit2RobotConnectorApplication.callback.Confirm((int)observerConfirmationDesc);
    }
  }
}
