/*
 * Runs on Revit's side when the external event fires, choosing export or import from the shared
 * fields and reporting the outcome through the stored callback channel. An empty input SMX means
 * export, which produces strOutSMX. Any other value, null included, is treated as SMX to import
 * into the active document. Errors become message text handed to Finished.
 */
using System;
using System.Linq;

using Autodesk.Revit.UI;

using REX.DRevit2Robot;

using Autodesk.SMX.Core;

namespace Autodesk.Revit.UI.Revit2RobotConnector
{
  class Revit2RobotExternalEventHandler : IExternalEventHandler
  {
    public string strInSMX;
    public string strOutSMX;
    public string strSettings;
    public bool isEpilog;

    /// <summary>
    /// Import from Autodesk Robot structural analysis, using smx file
    /// </summary>
    private bool ExecuteRobot2Revit(Autodesk.Revit.DB.Document doc)
    {
      return RobotTransferRVT.RunTransferRVT(doc, strInSMX, strSettings, new SMXObserver());
    }

    /// <summary>
    /// Export to Autodesk Robot structural analysis, using smx file
    /// </summary>
    private void ExecuteRevit2Robot(Autodesk.Revit.DB.Document doc)
    {
      strOutSMX = RobotTransferRVT.RunTransferRSA(doc, strSettings, new SMXObserver(), isEpilog);
    }

    public void Execute(Autodesk.Revit.UI.UIApplication api)
    {
      // A cancel that arrives before Revit runs the event skips everything, including the Started
      // and Finished calls.
      if (Revit2RobotConnectorApplication.Cancelled)
        return;
      // Cleared so that an import or a failed export reports null to the client rather than an
      // earlier run's output.
      strOutSMX = null;
      string strExceptionMessage = "";
      try
      {
        Revit2RobotConnectorApplication.callback.Started();
        if (strInSMX == "")
        {
          if (api.ActiveUIDocument == null || api.ActiveUIDocument.Document == null || api.ActiveUIDocument.Document.IsFamilyDocument)
            throw new Exception("no.active.document");
          // Registered before the transfer calls so SMX assemblies can be resolved from the shared
          // folder.
          SMXAssemblyResolver smxAssemblyResolver = new SMXAssemblyResolver();
          smxAssemblyResolver.Initialize();
          ExecuteRevit2Robot(api.ActiveUIDocument.Document);
        }
        else
        {
          if (api.ActiveUIDocument == null || api.ActiveUIDocument.Document == null || api.ActiveUIDocument.Document.IsFamilyDocument)
            throw new Exception("no.active.document");
          SMXAssemblyResolver smxAssemblyResolver = new SMXAssemblyResolver();
          smxAssemblyResolver.Initialize();
          if (!ExecuteRobot2Revit(api.ActiveUIDocument.Document))
            throw new Exception("importfromsmx.cancelled");
        }
      }
      catch (Exception ex)
      {
        strExceptionMessage = ex.Message;
      }
      finally
      {
        try
        {
          // Wrapped so a broken callback channel cannot throw out of Revit's event handler.
          Revit2RobotConnectorApplication.callback.Finished(strExceptionMessage, strOutSMX);
        }
        catch (Exception)
        { }
      }
    }

    public string GetName()
    {
      return "Revit2RobotConnectorExternalEventHandler";
    }

    public string GetDescription()
    {
      return "Revit2RobotConnector external event";
    }
  }
}
