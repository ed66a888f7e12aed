/*
 * Runs ESeriesNfcDeviceService and ESeriesNfcSensorService calls against simulated units and
 * checks both what each call returns and what it changed on the unit. PlaceOn puts a unit's tag on
 * the simulated adapter, connects, sets the parser version for that unit's model and wraps the tag
 * as an ESeriesNfcDevice. Node then looks up the unit's state so side effects can be checked. The
 * last tests cover a tag taken away, a unit that never answers, caller cancellation and
 * back-to-back searches.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nfc.Stub;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Core.NFC;
using Pelvario.DeviceInstaller.Core.NFC.Exceptions;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services.NFC;
using Pelvario.DeviceInstaller.Services.NFC.Jobs;
using SyveVik.Devices.ESeries.Enumerations.Default.Factories;

// The messaging version is process-wide: NFC tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Services.Tests
{
    // Every service call goes NfcAdapter -> NfcJobQueue -> NfcJobConsumer -> ESeriesNfcDevice ->
    // simulated tag and unit (stubs/Nfc, state from units.json).
    public class NfcServiceTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test loads the world afresh and one
        /// test's changes never reach the next.
        /// </summary>
        private readonly SimulatedWorld _world = SimulatedWorld.Load();
        private readonly SimulatedNfcAdapter _adapter;
        private readonly ESeriesNfcDeviceService _devices;
        private readonly ESeriesNfcSensorService _sensors;
        /// <summary>
        /// Service calls get this token, so a job that never finishes fails the test after a minute
        /// instead of stalling the run.
        /// </summary>
        private readonly CancellationToken _ct = new CancellationTokenSource(TimeSpan.FromMinutes(1)).Token;

        static NfcServiceTests()
        {
            // Each test's adapter starts a job consumer that keeps a pool thread for good.
            ThreadPool.SetMinThreads(64, 64);
        }

        public NfcServiceTests()
        {
            // Both services share one adapter, so a device connected through it can be handed to
            // either.
            _adapter = new SimulatedNfcAdapter(_world);
            _devices = new ESeriesNfcDeviceService(_adapter);
            _sensors = new ESeriesNfcSensorService(_adapter);
        }

        private async Task<IESeriesNfcDevice> PlaceOn(string serialNumber)
        {
            // The tag is placed first; a search started with no tag present waits until one
            // arrives.
            _adapter.Place(serialNumber);
            var tag = await _adapter.FindAndConnect(_ct);
            // The version comes from the unit's model and must be set before the device is built
            // and used, because it is process-wide and an earlier test may have left another.
            ESeriesParserFactory.SetVersion(UnitInfo.Models.GetMessagingVersion(_world.Find(serialNumber).Model));
            return new ESeriesNfcDevice(tag, ESeriesEnumerationResolver.Default);
        }

        private SimulatedNode Node(string serialNumber) => _world.Find(serialNumber);

        [Theory]
        [InlineData("E5AB10001", "E5", 1)]
        [InlineData("BQAB30001", "BogieIQ", 5)] // V2 framing
        public async Task GetUnitInfoReadsTheUnitAndItsAddress(string serialNumber, string model, byte locationNumber)
        {
            var unitInfo = await _devices.GetUnitInfo(await PlaceOn(serialNumber), _ct);

            Assert.Equal(serialNumber, unitInfo.SerialNumber);
            Assert.Equal(model, unitInfo.Model);
            Assert.Equal(new DeviceIdentifier { LocationPrefix = 0, LocationNumber = locationNumber, Component = 254, Instance = 1 }, unitInfo.DeviceIdentifier);
        }

        [Fact]
        public async Task EnsureActivatedWakesADeactivatedUnitAndEnsureDeactivatedPutsItBack()
        {
            // E5AB10002 starts out deactivated, so EnsureActivated has to wake it; the node's flag
            // shows the change really reached the unit.
            var eSeries = await PlaceOn("E5AB10002");

            Assert.True(await _devices.EnsureActivated(eSeries, _ct));
            Assert.False(Node("E5AB10002").NfcDeactivated);

            Assert.True(await _devices.EnsureDeactivated(eSeries, _ct));
            Assert.True(Node("E5AB10002").NfcDeactivated);
        }

        [Fact]
        public async Task SetDeviceIdentifierResetAndClearChangeTheUnit()
        {
            var eSeries = await PlaceOn("E5AB10001");
            var identifier = new DeviceIdentifier { LocationPrefix = 1, LocationNumber = 7, Component = 254, Instance = 3 };

            Assert.True(await _devices.SetDeviceIdentifier(eSeries, identifier, _ct));
            // Reset returns the unit's startup report, and its identifier shows that the value set
            // just before survived the reset.
            var startup = await _devices.Reset(eSeries, _ct);

            Assert.Equal(identifier, startup.DeviceIdentifier);
            Assert.Equal("2.4.1", startup.Version);

            await _devices.Clear(eSeries, _ct);
            // Clear returns nothing, so its effect is checked on the unit's ACL.
            Assert.Empty(Node("E5AB10001").Acl);
        }

        [Fact]
        public async Task ManagerNetworkInfoIsReadAndWritten()
        {
            var eSeries = await PlaceOn("E5AB10001");

            var current = await _devices.GetManagerNetworkInfo(eSeries, _ct);
            Assert.Equal(4242, current.NetworkId);
            Assert.Equal(Enumerable.Range(0, 16).Select(x => (byte)x), current.JoinKey);

            var participant = new DeviceIdentifier { LocationPrefix = 2, LocationNumber = 1, Component = 2, Instance = 1 };
            Assert.True(await _devices.SetManagerNetworkInfo(eSeries, new ManagerNetworkInfo { NetworkId = 77, JoinKey = new byte[] { 9, 8, 7 }, Participants = new[] { participant } }, _ct));
            Assert.True(await _devices.EnableNetworkFormingMode(eSeries, _ct));

            var unit = Node("E5AB10001");
            Assert.Equal(77, unit.NetworkId);
            // The simulated unit keeps the join key as hex text, so bytes 9, 8, 7 show up as
            // "090807".
            Assert.Equal("090807", unit.JoinKey);
            Assert.Equal(participant, unit.Participants.Single());
            Assert.True(unit.NetworkFormingMode);
        }

        [Fact]
        public async Task MoteArrayFindMoteAndConnectedSensorsListTheJoinedSensors()
        {
            var eSeries = await PlaceOn("E5AB10001");
            var hatch = Node("W401AB000001").DeviceIdentifier;

            var motes = await _devices.GetMoteArray(eSeries, TimeSpan.FromSeconds(5), 1, _ct);
            // MAC addresses are compared as upper-case hex, eight bytes giving sixteen characters.
            Assert.Equal(new[] { "00170D0000000401", "00170D0000000414" }, motes.Select(x => x.MacAddress.ToHexString()));

            var found = await _devices.FindMoteInArray(eSeries, hatch, TimeSpan.FromSeconds(20), _ct);
            // FindMoteInArray pairs the hatch's identifier with the MAC of the first mote listed
            // above.
            Assert.Equal(new AclEntry { MacAddress = motes.First().MacAddress, DeviceIdentifier = hatch }, found);

            var sensors = await _devices.GetConnectedSensors(eSeries, _ct);
            Assert.Equal(new[] { ("W401AB000001", "401"), ("W414AB000002", "414") }, sensors.Select(x => (x.SerialNumber, x.Model)));
        }

        [Fact]
        public async Task AclEntriesAreAddedAndDeleted()
        {
            var eSeries = await PlaceOn("E5AB10001");
            // The unit's ACL holds these eight bytes as the hex string checked below.
            var mac = new byte[] { 0x00, 0x17, 0x0D, 0x00, 0x00, 0x00, 0x04, 0x13 };

            Assert.True(await _devices.AddAclEntry(eSeries, mac, _ct));
            Assert.Contains("00170D0000000413", Node("E5AB10001").Acl);

            Assert.True(await _devices.DeleteAclEntry(eSeries, mac, _ct));
            Assert.DoesNotContain("00170D0000000413", Node("E5AB10001").Acl);
        }

        [Fact]
        public async Task SensorReadingsComeFromTheAddressedSensor()
        {
            var eSeries = await PlaceOn("E5AB10001");

            var analog = (await _devices.GetAnalogData(eSeries, Node("W414AB000002").DeviceIdentifier, _ct)).ToList();
            // This sensor's readings come in a fixed order: temperature first, then internal
            // temperature.
            Assert.Equal(4.5f, Assert.IsType<SensorReading.TemperatureCelsius>(analog[0]).Value);
            Assert.Equal(21.0f, Assert.IsType<SensorReading.InternalTemperatureCelsius>(analog[1]).Value);

            var proximity = await _devices.GetProximityData(eSeries, Node("W401AB000001").DeviceIdentifier, _ct);
            // The proximity sensor gives exactly one open/close reading, false here.
            Assert.False(Assert.IsType<SensorReading.OpenClose>(Assert.Single(proximity)).Value);
        }

        [Fact]
        public async Task DiagnosticsCallsReadSimCellFirmwareFilesCallInAndGnss()
        {
            var eSeries = await PlaceOn("E5AB10001");

            var sim = await _devices.GetDeviceSimInfo(eSeries, _ct);
            Assert.Equal(("356938035643801", "8901260000000000001", "310260000000001"), (sim.IMEI, sim.CCID, sim.ISMI));

            var cell = await _devices.GetCellInfo(eSeries, _ct);
            Assert.Equal(("iot.rail", "10.0.0.53", "10.0.1.53"), (cell.APN, cell.PrimaryDNS, cell.SecondaryDNS));

            Assert.Equal("2.4.1", await _devices.RequestFirmwareVersion(eSeries, _ct));
            Assert.Equal(new[] { "config.bin, Active", "fw_2.4.1.img, Inactive" }, await _devices.RequestActiveFileList(eSeries, _ct));
            Assert.Equal(RequestCallInResult.Success, await _devices.RequestDeviceCallIn(eSeries, _ct));

            var gnss = await _devices.RequestGNSSFix(eSeries, _ct);
            Assert.Equal((GNSSTestStatus.Success, "45.5017", "-73.5673"), (gnss.Status, gnss.Latitude, gnss.Longitude));
        }

        [Fact]
        public async Task CallInErrorAndGnssTimeoutAreReported()
        {
            var eSeries = await PlaceOn("E4AB20001");

            // For E4AB20001 the call-in and the GNSS position request fail, and both outcomes come
            // back as values, not exceptions.
            Assert.Equal(RequestCallInResult.CallInError, await _devices.RequestDeviceCallIn(eSeries, _ct));
            Assert.Equal(GNSSTestStatus.Timeout, (await _devices.RequestGNSSFix(eSeries, _ct)).Status);
        }

        [Fact]
        public async Task NDefInfoAndSystemFileAreReadFromTheTag()
        {
            var eSeries = await PlaceOn("E5AB10001");
            await _devices.GetUnitInfo(eSeries, _ct); // leaves the NDEF file selected, as the app's flows do

            // ReadNDefInfo and VerifySystemFile are synchronous calls on the device itself rather
            // than queued service jobs.
            Assert.Equal("E5AB10001", eSeries.ReadNDefInfo().SerialNumber);
            Assert.True(eSeries.VerifySystemFile());
        }

        [Fact]
        public async Task SensorServiceReadsAndWritesTheSensorsNetwork()
        {
            // A sensor's own tag is read through the sensor service; its MAC is the one the ACL
            // test adds to the gateway.
            var eSeries = await PlaceOn("W413AB000003");

            Assert.Equal("413", (await _sensors.GetUnitInfo(eSeries, _ct)).Model);
            Assert.Equal(new byte[] { 0x00, 0x17, 0x0D, 0x00, 0x00, 0x00, 0x04, 0x13 }, await _sensors.GetMacAddress(eSeries, _ct));

            Assert.True(await _sensors.SetMoteNetworkInfo(eSeries, new MoteNetworkInfo { NetworkId = 4242, JoinKey = new byte[] { 1, 2 } }, _ct));
            var network = await _sensors.GetMoteNetworkInfo(eSeries, _ct);
            Assert.Equal(4242, network.NetworkId);
            Assert.Equal(new byte[] { 1, 2 }, network.JoinKey);
        }

        [Fact]
        public async Task AUnitThatCannotBeReachedCannotBeWoken()
        {
            var eSeries = await PlaceOn("E5AB10001");
            // The tag is taken away after connecting, so the wake-up has no tag to talk to.
            _adapter.TakeAway();

            // ThrowsAsync needs this exact exception type, and the message is compared word for
            // word.
            var e = await Assert.ThrowsAsync<NfcCommuncicationException>(() => _devices.EnsureActivated(eSeries, _ct));
            Assert.Equal("Unable to wake device", e.Message);
        }

        [Fact]
        public async Task AUnitThatDoesNotAnswerTimesOut()
        {
            var eSeries = await PlaceOn("E5AB10003");

            // The mote-array job's 5 s attempt runs out; the service hands back what it collected.
            Assert.Empty(await _devices.GetMoteArray(eSeries, new[] { new DeviceIdentifier() }, 1, _ct));

            // Cancelled by the caller: the job's task is cancelled.
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2));
            // ThrowsAnyAsync also accepts derived types such as TaskCanceledException; the
            // two-second source cancels the call before any answer comes.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => _devices.GetUnitInfo(eSeries, cts.Token));
        }

        [Fact]
        public async Task AnEarlierSearchsEndDoesNotCancelTheNextSearch()
        {
            using var first = new CancellationTokenSource();
            _adapter.Place("E5AB10001");
            Assert.NotNull(await _adapter.FindAndConnect(first.Token));

            _adapter.TakeAway();
            // TakeAway then Reset leaves the adapter with no tag and ready for a new search.
            _adapter.Reset();
            var next = _adapter.FindAndConnect(_ct);
            // The first token is cancelled only after the next search has started, so a search
            // still tied to it would end here; placing a tag afterwards must still complete the
            // next search.
            first.Cancel();
            _adapter.Place("W401AB000001");
            Assert.NotNull(await next);
        }
    }

}
