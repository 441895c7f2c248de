/*
 * Each test gets a fresh instance, so the constructor opens the connector's add-in and a net.tcp
 * host for the service, connects a duplex client and prepares a two-element document, and Dispose
 * tears all of it down. The tests then drive the service as a client would and check the callbacks
 * it gets in order: Started, Message and Finished on export, Confirm gating an import, the epilog
 * flag, refusal without a usable document, silence after Cancel, and faults for a bad transfer
 * assembly path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Revit2RobotConnector;
using REX.DRevit2Robot;
using Xunit;

namespace Revit2RobotConnector.Tests
{
  // The host's part (OnStartup, a document) and the analysis program's (a client on loopback net.tcp)
  public class ConnectorTests : IDisposable
  {
    /// <summary>
    /// Records every callback as one string, in arrival order, so tests can compare the whole
    /// sequence; Answer is false by default, so imports are declined unless a test sets it.
    /// </summary>
    class RecordingCallback : IRobotSnifferCallback
    {
      public List<string> Calls = new List<string>();
      public bool Answer;

      public void Message(string mess)
      {
        Calls.Add("Message " + mess);
      }

      public void Started()
      {
        Calls.Add("Started");
      }

      public void Finished(string errorMessage, string strSMX)
      {
        Calls.Add("Finished [" + errorMessage + "] " + strSMX);
      }

      public bool Confirm(int observerConfirmationDesc)
      {
        Calls.Add("Confirm");
        return Answer;
      }
    }

    /// <summary>
    /// The example program uses the same fixed port.
    /// </summary>
    const string Address = "net.tcp://localhost:50720/";
    Revit2RobotConnectorApplication application = new Revit2RobotConnectorApplication();
    ServiceHost tcpHost = new ServiceHost(typeof(RobotSniffer), new Uri(Address));
    RecordingCallback recorder = new RecordingCallback();
    IRobotSniffer client;
    Document document = new Document();
    /// <summary>
    /// The service is given the transfer assembly by file path and loads it from there.
    /// </summary>
    string transferAssembly = typeof(RobotTransferRVT).Assembly.Location;

    public ConnectorTests()
    {
      Assert.Equal(Result.Succeeded, application.OnStartup(new UIControlledApplication()));
      tcpHost.AddServiceEndpoint(typeof(IRobotSniffer), new NetTcpBinding(SecurityMode.None), "");
      tcpHost.Open();
      client = new DuplexChannelFactory<IRobotSniffer>(recorder, new NetTcpBinding(SecurityMode.None), Address).CreateChannel();
      document.Elements.AddRange(new[] { "Beam", "Column" });
      ExternalEvent.Application = new UIApplication { ActiveUIDocument = new UIDocument { Document = document } };
    }

    /// <summary>
    /// Abort, not Close, so teardown does not throw when a test has left the channel faulted, as
    /// the FaultException test does.
    /// </summary>
    public void Dispose()
    {
      ((ICommunicationObject)client).Abort();
      tcpHost.Close();
      application.OnShutdown(null);
    }

    /// <summary>
    /// The Finished callback comes last in a transfer, so the last recorded call holds its error
    /// text and SMX.
    /// </summary>
    string Finished()
    {
      return recorder.Calls.Last();
    }

    [Fact]
    public void StartupOpensTheNamedPipeServiceAndShutdownClosesIt()
    {
      // The pipe host is a private field, read by reflection.
      FieldInfo host = typeof(Revit2RobotConnectorApplication).GetField("host", BindingFlags.Instance | BindingFlags.NonPublic);
      ServiceHost pipeHost = (ServiceHost)host.GetValue(application);
      Assert.Equal(CommunicationState.Opened, pipeHost.State);
      Assert.StartsWith("net.pipe://localhost/95719A76-57DF-4281-8017-D22A7D29D961/ADSKRevit2RobotConnector2020", pipeHost.Description.Endpoints[0].Address.ToString());
      application.OnShutdown(null);
      Assert.Equal(CommunicationState.Closed, pipeHost.State);
    }

    [Fact]
    public void Sniff()
    {
      Assert.True(client.RevitIsSniffing());
    }

    [Fact]
    public void ExportSendsTheDocumentAsSmxWithTheSmxLibraryFromTheSharedFolder()
    {
      client.RunTransfer("", "units=m", transferAssembly);
      // Exactly three callbacks: Started, one Message and Finished; the message arrives
      // serialized, hence the leading <Message> tag.
      Assert.Equal(3, recorder.Calls.Count);
      Assert.Equal("Started", recorder.Calls[0]);
      Assert.StartsWith("Message <Message>exported 2 elements", recorder.Calls[1]);
      Assert.StartsWith("Finished [] <SMX settings=\"units=m\" epilog=\"false\">", Finished());
      Assert.Contains("<Element>Beam</Element>", Finished());
      Assert.Contains("<Element>Column</Element>", Finished());
      // Single fails if the SMX core is loaded twice or not at all.
      Assembly smx = AppDomain.CurrentDomain.GetAssemblies().Single(assembly => assembly.GetName().Name == "Autodesk.SMX.Core");
      Assert.EndsWith(@"\Autodesk Shared\Structural\SMX\2020\Autodesk.SMX.Core.dll", smx.Location);
    }

    [Fact]
    public void EpilogSetsTheFlag()
    {
      client.RunEpilog("", "units=m", transferAssembly);
      Assert.Contains("epilog=\"true\"", Finished());
    }

    [Fact]
    public void ImportChangesTheDocumentOnlyWhenConfirmed()
    {
      string smx = "<SMX><Element>Slab</Element></SMX>";
      client.RunTransfer(smx, "", transferAssembly);
      // With Answer false the transfer finishes with this error text, and the document keeps its
      // two elements.
      Assert.Equal(new[] { "Started", "Confirm", "Finished [importfromsmx.cancelled] " }, recorder.Calls);
      Assert.Equal(new[] { "Beam", "Column" }, document.Elements);

      recorder.Calls.Clear();
      recorder.Answer = true;
      client.RunTransfer(smx, "", transferAssembly);
      Assert.Equal(new[] { "Started", "Confirm", "Finished [] " }, recorder.Calls);
      // Once confirmed, the imported names are appended after the existing ones.
      Assert.Equal(new[] { "Beam", "Column", "Slab" }, document.Elements);
    }

    [Fact]
    public async Task CancelSkipsThePendingTransfer()
    {
      client.RunTransfer("", "", transferAssembly);
      recorder.Calls.Clear();
      client.Cancel();
      // The host runs the pending event; a callback made now, outside the client's call, would never return
      Task pending = Task.Run(() => Revit2RobotConnectorApplication.externalEvent.Raise());
      // The five-second delay keeps a hung Raise from blocking the test run; WhenAny returns
      // pending only if it finished first.
      Assert.Same(pending, await Task.WhenAny(pending, Task.Delay(5000)));
      // No callback at all may follow Cancel, not even Finished.
      Assert.Empty(recorder.Calls);
    }

    [Fact]
    public void NoActiveOrAFamilyDocumentIsRefused()
    {
      ExternalEvent.Application.ActiveUIDocument = null;
      client.RunTransfer("", "", transferAssembly);
      Assert.StartsWith("Finished [no.active.document]", Finished());

      // A family document is refused with the same error as a missing one, even for an import.
      document.IsFamilyDocument = true;
      ExternalEvent.Application.ActiveUIDocument = new UIDocument { Document = document };
      client.RunTransfer("<SMX />", "", transferAssembly);
      Assert.StartsWith("Finished [no.active.document]", Finished());
    }

    [Fact]
    public void AnUnloadableOrOutsideTransferAssemblyFailsTheCall()
    {
      // A missing file and an assembly from the wrong place both reach the client as a
      // FaultException.
      Assert.Throws<FaultException>(() => client.RunTransfer("", "", transferAssembly + ".missing"));
      Assert.Throws<FaultException>(() => client.RunTransfer("", "", typeof(object).Assembly.Location));
    }
  }
}
