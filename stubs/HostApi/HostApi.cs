// Stand-in for the host CAD program's API and its transfer toolkit: only what the add-in, the example and the tests call.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.SMX.Core;

namespace Autodesk.Revit.DB
{
  public class Document
  {
    public bool IsFamilyDocument;
    public List<string> Elements = new List<string>();
  }
}

namespace Autodesk.Revit.UI
{
  public enum Result
  {
    Succeeded
  }

  public class UIControlledApplication
  {
  }

  public interface IExternalApplication
  {
    Result OnStartup(UIControlledApplication application);
    Result OnShutdown(UIControlledApplication application);
  }

  public interface IExternalEventHandler
  {
    void Execute(UIApplication app);
    string GetName();
  }

  public class UIApplication
  {
    public UIDocument ActiveUIDocument;
  }

  public class UIDocument
  {
    public Document Document;
  }

  public class ExternalEvent
  {
    // Set by the host's part: the application that Raise hands to the handler
    public static UIApplication Application;

    IExternalEventHandler handler;

    public static ExternalEvent Create(IExternalEventHandler handler)
    {
      return new ExternalEvent { handler = handler };
    }

    // The host runs the handler later, when idle; here it runs at once (see README)
    public void Raise()
    {
      handler.Execute(Application);
    }
  }
}

namespace REX.DRevit2Robot
{
  public static class RobotTransferRVT
  {
    public static string RunTransferRSA(Document doc, string settings, IObserver observer, bool isEpilog)
    {
      XElement smx = new XElement("SMX", new XAttribute("settings", settings), new XAttribute("epilog", isEpilog),
        doc.Elements.Select(name => new XElement("Element", name)));
      observer.Message(new Message("exported " + doc.Elements.Count + " elements"));
      return smx.ToString();
    }

    public static bool RunTransferRVT(Document doc, string smx, string settings, IObserver observer)
    {
      List<string> names = XElement.Parse(smx).Elements("Element").Select(element => element.Value).ToList();
      if (!observer.Confirm(ObserverConfirmationDesc.ImportModel))
        return false;
      doc.Elements.AddRange(names);
      return true;
    }
  }
}
