// The example: plays the host CAD program (loads the add-in through its manifest, holds the document)
// and the analysis program (drives transfers through RobotSniffer over loopback net.tcp).
using System;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Revit2RobotConnector;
using REX.DRevit2Robot;

namespace Revit2RobotConnector.Example
{
  /// <summary>
  /// Receives the service's duplex callbacks and prints each one; it keeps the SMX from the last
  /// Finished so Main can feed the export's result back in as an import.
  /// </summary>
  class PrintingCallback : IRobotSnifferCallback
  {
    /// <summary>
    /// Overwritten by every Finished; null until the first one arrives.
    /// </summary>
    public string LastSMX;

    public void Message(string mess)
    {
      Console.WriteLine("Message: " + mess);
    }

    public void Started()
    {
      Console.WriteLine("Started");
    }

    public void Finished(string errorMessage, string strSMX)
    {
      Console.WriteLine("Finished: [" + errorMessage + "] " + strSMX);
      LastSMX = strSMX;
    }

    public bool Confirm(int observerConfirmationDesc)
    {
      Console.WriteLine("Confirm " + observerConfirmationDesc + "? (y/n)");
      // Only an exact "y" accepts; "Y", any other text or end of input (null) declines.
      return Console.ReadLine() == "y";
    }
  }

  class Program
  {
    static void Main(string[] args)
    {
      // The host: load the add-in that the manifest names, and open a document holding the given elements
      string folder = AppDomain.CurrentDomain.BaseDirectory;
      // The manifest's first AddIn element names the assembly file and the class to create.
      XElement addIn = XDocument.Load(Path.Combine(folder, "Revit2RobotConnector.addin")).Root.Element("AddIn");
      Assembly addInAssembly = Assembly.LoadFrom(Path.Combine(folder, addIn.Element("Assembly").Value));
      IExternalApplication application = (IExternalApplication)Activator.CreateInstance(addInAssembly.GetType(addIn.Element("FullClassName").Value));
      UIControlledApplication controlledApplication = new UIControlledApplication();
      Console.WriteLine("OnStartup: " + application.OnStartup(controlledApplication));
      Document document = new Document();
      document.Elements.AddRange(args);
      // With no arguments there is no active document, and the tests expect such a transfer to
      // finish with no.active.document.
      ExternalEvent.Application = new UIApplication { ActiveUIDocument = args.Length == 0 ? null : new UIDocument { Document = document } };
      string address = "net.tcp://localhost:50720/";
      // Uses the same address as the tests.
      ServiceHost tcpHost = new ServiceHost(typeof(RobotSniffer), new Uri(address));
      tcpHost.AddServiceEndpoint(typeof(IRobotSniffer), new NetTcpBinding(SecurityMode.None), "");
      tcpHost.Open();

      // The analysis program
      PrintingCallback callback = new PrintingCallback();
      // The callback object receives the calls the service makes back during each transfer.
      DuplexChannelFactory<IRobotSniffer> factory = new DuplexChannelFactory<IRobotSniffer>(callback, new NetTcpBinding(SecurityMode.None), address);
      IRobotSniffer sniffer = factory.CreateChannel();
      string transferAssembly = typeof(RobotTransferRVT).Assembly.Location;
      Console.WriteLine("RevitIsSniffing: " + sniffer.RevitIsSniffing());
      Console.WriteLine("-- Export");
      // An empty SMX string asks for an export; Finished stores the result in LastSMX.
      sniffer.RunTransfer("", "units=m", transferAssembly);
      Console.WriteLine("-- Import");
      // Imports what was just exported; the transfer waits on the console Confirm prompt.
      sniffer.RunTransfer(callback.LastSMX, "units=m", transferAssembly);
      Console.WriteLine("-- Epilog");
      sniffer.RunEpilog("", "units=m", transferAssembly);
      Console.WriteLine("-- Cancel, then the host runs the pending transfer");
      sniffer.Cancel();
      // The tests expect the raised event to make no callback after Cancel.
      Revit2RobotConnectorApplication.externalEvent.Raise();

      // With arguments Beam Column and a "y" answer, this prints Beam, Column, Beam, Column, since
      // the import appends the exported names.
      Console.WriteLine("Document: " + string.Join(", ", document.Elements));
      factory.Close();
      tcpHost.Close();
      // The add-in shuts down only after the client and the tcp host are closed.
      Console.WriteLine("OnShutdown: " + application.OnShutdown(controlledApplication));
    }
  }
}
