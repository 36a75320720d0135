/*
 * Checks the plug-in in two ways: PluginHostTests talks to a separately started host process over
 * the remoting comms channel and its HTTP file server, and DispatchCallsTests calls DispatchCalls
 * directly in this process. The host is started only once per run and stopped by HostFixture when
 * its class ends. DispatchCallsTests initializes the plug-in, takes the first adapter with
 * internet, and deletes the settings file, so a test can tell whether a call saved anything. Its
 * Dispose switches auto and local aggregation off and clears interface states, so driver state
 * does not leak between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Ixledor.Dispatch;
using Ixledor.NAT.Dispatch;
using Ixledor.NAT.Interfaces;
using Ixledor.Plugin.Comms;
using log4net.Appender;
using Xunit;

/// <summary>
/// As a class fixture, HostFixture is disposed after the last test in the class, and it kills the
/// host.
/// </summary>
public class PluginHostTests : IClassFixture<HostFixture>
{
    public PluginHostTests()
    {
        // After the first call this returns without starting anything, but it still sets
        // IXLEDOR_COMMS_PORT to the host, replacing the in-process port other classes may have
        // set.
        TestEnvironment.StartHost();
    }

    [Fact]
    public void HostStartsPluginAndPrintsLicenceAndIcon()
    {
        // HostOutput only holds the lines read up to the web line, so these must be printed before
        // it.
        Assert.Contains("plug-in: DispatchGUIPlugin 1.0", TestEnvironment.HostOutput);
        Assert.Contains("licence: Dispatch Plugin by Example Labs Ltd.", TestEnvironment.HostOutput);
        Assert.Contains("icon: NETWORK 32x32", TestEnvironment.HostOutput);
    }

    [Fact]
    public void ModesAnswerOverCommsAndGatedEnableIsRefused()
    {
        IDispatchCallsProxy dispatch = Proxy.GetProxyFor<IDispatchCallsProxy>(DispatchConstants.NamedPipe);
        // Every enable call is refused with the licensing message, while the disable calls succeed
        // with an empty string.
        Assert.Equal("Dispatch feature is not allowed.  Check your Dispatch licensing.", dispatch.EnableLocalAggregation());
        Assert.Equal("Dispatch feature is not allowed.  Check your Dispatch licensing.", dispatch.EnableClientAggregation());
        Assert.Equal("Dispatch feature is not allowed.  Check your Dispatch licensing.", dispatch.EnableAutoAggregation());
        Assert.False(dispatch.IsDispatchingLocal() || dispatch.IsDispatchingClient());
        Assert.False(dispatch.ShouldDispatchLocal() || dispatch.ShouldDispatchClient() || dispatch.ShouldDispatchAuto());
        Assert.Equal("", dispatch.DisableLocalAggregation());
        Assert.Equal("", dispatch.DisableClientAggregation());
        Assert.Equal("", dispatch.DisableAutoAggregation());
        Assert.Equal("Unlicensed", dispatch.LicenseState());
    }

    [Fact]
    public void AdaptersCrossCommsAsDispatchInterfaceData()
    {
        IDispatchCallsProxy dispatch = Proxy.GetProxyFor<IDispatchCallsProxy>(DispatchConstants.NamedPipe);
        // Timestamp 0 asks for the full list; passing back the returned timestamp gives null
        // adapters here.
        TimestampedInterfaceData list = dispatch.GetAdapters(0);
        Assert.NotEmpty(list.adapters);
        Assert.All(list.adapters, a => Assert.IsType<DispatchInterfaceData>(a));
        Assert.Null(dispatch.GetAdapters(list.timestamp).adapters);
        // The stats interface list must name the same adapters in the same order.
        Assert.Equal(list.adapters.Select(a => a.Guid), dispatch.StatsGetInterfaceList().Select(i => i.Guid));
    }

    [Fact]
    public void WebFolderIsServedOverHttp()
    {
        // Files under plugins/dispatch/webpage in the test root are served as-is on
        // FileHandler.Port.
        string folder = Path.Combine(TestEnvironment.Root, "Ixledor", "plugins", "dispatch", "webpage");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "page.htm"), "dashboard page");
        using (WebClient web = new WebClient())
            Assert.Equal("dashboard page", web.DownloadString("http://127.0.0.1:" + FileHandler.Port + "/page.htm"));
    }
}

public class DispatchCallsTests : IDisposable
{
    readonly DispatchCalls calls = new DispatchCalls();
    readonly string guid, gwmac;

    public DispatchCallsTests()
    {
        TestEnvironment.Init();
        new MainPlugin().Initialize();
        // First throws if no adapter reports internet, so the tests need one.
        InterfaceData adapter = Ixledor.NAT.NatControl.GetInterfaces().adapters.First(a => a.hasInternet);
        guid = adapter.Guid;
        gwmac = adapter.GwMac;
        Directory.CreateDirectory(Path.GetDirectoryName(TestEnvironment.SettingsFile));
        // Starting with no settings file lets later checks use File.Exists to tell whether
        // anything was saved.
        File.Delete(TestEnvironment.SettingsFile);
    }

    public void Dispose()
    {
        // Auto is turned off before local, because disabling local is refused while auto is set,
        // as DisableLocalIsRefusedWhileAutoIsSet shows.
        DispatchControl.DisableAutoAggregation();
        DispatchControl.DisableLocalAggregation();
        DispatchControl.ClearDispatchInterfaceStates();
    }

    [Fact]
    public void WithoutLicenceNothingIsAllowed()
    {
        Assert.Equal("Unlicensed", calls.LicenseState());
        Assert.Empty(calls.LicenseGetAllowed());
        Assert.False(calls.LicenseAllow(2));
    }

    [Fact]
    public void DisableLocalIsRefusedWhileAutoIsSet()
    {
        DispatchControl.EnableLocalAggregation();
        DispatchControl.EnableAutoAggregation();
        // While auto is set, disabling local returns this refusal and local dispatching stays
        // requested.
        Assert.Equal("Client Dispatching Attempted while Local Dispatching", calls.DisableLocalAggregation());
        Assert.True(calls.ShouldDispatchLocal());
        DispatchControl.DisableAutoAggregation();
        Assert.Equal("", calls.DisableLocalAggregation());
        Assert.False(calls.ShouldDispatchLocal());
    }

    [Fact]
    public void AdapterFlagsComeFromTheDriver()
    {
        DispatchControl.EnableLocalAggregation();
        // The gateway MAC text is split on colons and each part is parsed as hex, so
        // "00:1a:2b:3c:4d:5e" becomes six bytes.
        DispatchControl.SetDispatchInterfaceState(guid, gwmac.Split(':').Select(o => Convert.ToByte(o, 16)).ToArray(), DispatchControl.DispatchConfigState.USER_SELECTED);
        DispatchInterfaceData adapter = (DispatchInterfaceData)calls.GetAdapters(0).adapters.First(a => a.Guid == guid);
        Assert.True(adapter.DispatchActive);
        Assert.Equal(DispatchControl.DispatchConfigState.USER_SELECTED, adapter.DispatchConfigState);
        Assert.Contains(guid, calls.GetAdaptersActive());
        Assert.True(calls.GetMaxNumAdapters() > 0);
        Assert.NotEmpty(calls.GetAdapterStats(0));
        // The test adapter reports a latency of 0.
        Assert.Equal(0, calls.GetLatency(guid));
        calls.DisableLocalAggregation();
        Assert.Empty(calls.GetAdaptersActive());
    }

    [Fact]
    public void GatewayMacMustBeSixHexOctets()
    {
        // Seven octets do not throw and give DETECTED; three throw IndexOutOfRange, "zz" throws
        // FormatException, and hex "100" (256) overflows a byte.
        Assert.Equal(DispatchControl.DispatchConfigState.DETECTED, calls.GetDispatchInterfaceState(guid, "00:1a:2b:3c:4d:5e:ff"));
        Assert.Throws<IndexOutOfRangeException>(() => calls.GetDispatchInterfaceState(guid, "00:1a:2b"));
        Assert.Throws<FormatException>(() => calls.GetDispatchInterfaceState(guid, "00:1a:2b:3c:4d:zz"));
        Assert.Throws<OverflowException>(() => calls.GetDispatchInterfaceState(guid, "00:1a:2b:3c:4d:100"));
    }

    [Fact]
    public void SettingsRoundTripAndUngatedSettersSave()
    {
        // These setters are not gated by the licence, so they write the settings file.
        calls.SetStartupResume(true);
        calls.SetSecureConnectionGrouping(true);
        Assert.True(calls.StartupResume());
        Assert.True(File.Exists(TestEnvironment.SettingsFile));
        MetricSettings metrics = calls.GetAllMetricSettings();
        Assert.True(metrics.SecureConnectionGrouping);
        Assert.Equal("0.0.0.0", metrics.DnsOverrideAddress);
        // The address is set as a number converted from dotted form and read back as the same
        // dotted text.
        DispatchControl.SetDnsServerAddress(Ixledor.Library.IpFunctions.IpStringToUlong("192.0.2.53"));
        Assert.Equal("192.0.2.53", calls.GetDnsServerAddress());
        Assert.True(calls.GetTrackingInfo());
    }

    [Fact]
    public void AutoOffLimitIsReadFromSettingsOrZero()
    {
        // With no file the limit is 0; a tab-separated Dispatch, AutoOffLimit, 42 line gives 42,
        // and a non-numeric value falls back to 0.
        Assert.Equal(0u, calls.GetAllDispatchInfo().AutoOffLimit);
        File.WriteAllText(TestEnvironment.SettingsFile, "Dispatch\tAutoOffLimit\t42\n");
        DispatchInfo info = calls.GetAllDispatchInfo();
        Assert.Equal(42u, info.AutoOffLimit);
        Assert.Equal("Unlicensed", info.LicenseState);
        File.WriteAllText(TestEnvironment.SettingsFile, "Dispatch\tAutoOffLimit\tmany\n");
        Assert.Equal(0u, calls.GetAllDispatchInfo().AutoOffLimit);
    }

    [Fact]
    public void GatedSettersRefuseAndSaveNothing()
    {
        // A new random guid, so nothing can already be stored for it.
        string guid = Guid.NewGuid().ToString();
        calls.SetMetricLatencyEnabled(true);
        calls.SetMetricSelectionMethod(DispatchControl.SelectionMethod.WEIGHTED);
        calls.SetDnsServerOverride(true);
        calls.SetDnsServerAddress("198.51.100.1");
        Assert.False(calls.SetBandwidthMetric(guid, gwmac, 1000));
        Assert.False(calls.SetUserDefinedUsageLimit(guid, gwmac, 5000, 1));
        calls.SetNetworkUsage(guid, gwmac, 1, 1);
        Assert.False(calls.SetDispatchInterfaceState(guid, gwmac, DispatchControl.DispatchConfigState.DISPATCH));
        Assert.False(calls.ClearDispatchInterfaceState());
        calls.AddApplicationFilter("/usr/bin/refused", DispatchControl.PathSelector.PS_PINNED, guid);

        MetricSettings metrics = calls.GetAllMetricSettings();
        Assert.False(metrics.metricLatencyEnabled || metrics.DnsOverrideEnabled);
        Assert.Equal(DispatchControl.SelectionMethod.ROUND_ROBIN, metrics.metricSelectionMethod);
        Assert.False(calls.GetIsSetUserDefined(guid, gwmac));
        Assert.DoesNotContain(calls.GetUserDefinedUsageLimits(), u => u.Guid == guid);
        Assert.DoesNotContain(calls.GetDispatchApplicationData(), a => a.appName == "/usr/bin/refused");
        // None of the refused setters created the settings file.
        Assert.False(File.Exists(TestEnvironment.SettingsFile));
    }

    [Fact]
    public void ApplicationDataLeavesOutTheInstallFolder()
    {
        // An application inside the install folder is left out of the application data, so only
        // the outside path is listed.
        string installed = Path.Combine(Ixledor.Library.Directories.Install(Ixledor.BuildVersion.ProductTag), "Dispatch.exe");
        DispatchControl.AddApplicationFilter(installed, 0, guid);
        DispatchControl.AddApplicationFilter("/usr/bin/browser", 0, guid);
        Assert.Equal(new[] { "/usr/bin/browser" }, calls.GetDispatchApplicationData().Select(a => a.appName));
        DispatchAppInfo all = calls.GetDispatchApplicationInfoAll();
        Assert.Single(all.appData);
        Assert.Contains(all.interfaceData, i => i.Guid == guid);
    }

    [Fact]
    public void ReportsReachTheAnalyticsLog()
    {
        // A fresh appender attached here catches the report lines.
        MemoryAppender log = new MemoryAppender();
        log4net.Config.BasicConfigurator.Configure(log);
        // The page path is logged as given, still escaped.
        calls.reportDispatchPagePath("stats%2F2");
        calls.reportDispatchEvent("tray", "open", 3);
        Assert.Contains(log.GetEvents(), e => e.RenderedMessage == "page stats%2F2");
        Assert.Contains(log.GetEvents(), e => e.RenderedMessage == "event tray/open=3");
    }
}
