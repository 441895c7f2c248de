// Stand-in for the SMX exchange library: only what the add-in and the transfer stand-in call.
using System.Xml.Linq;

namespace Autodesk.SMX.Core
{
  public interface IObserver
  {
    void Message(Message message);
    bool ShouldContinue();
    bool Confirm(ObserverConfirmationDesc observerConfirmationDesc);
  }

  public enum ObserverConfirmationDesc
  {
    ImportModel
  }

  public class Message
  {
    public string Text;

    public Message(string text)
    {
      Text = text;
    }

    public static string SerializeToText(Message message)
    {
      return new XElement("Message", message.Text).ToString();
    }
  }
}
