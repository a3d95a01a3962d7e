/*
 * Checks the shared foundations the rest of the suite relies on: the global error handler's level
 * filter, log file, new-message event and per-type exception counts; its critical-error counter
 * that raises a shutdown flag; a string encryption round trip with its marker prefix; and the data
 * contract serialisation of a plate read. GlobalErrorHandler is static, so each test that changes
 * it puts back the file name, subscriber or shutdown flag it touched, leaving later tests a known
 * state.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using CLE.External.Api.Contracts.VehicleSightingRequests;
using LPRCommon.Security;
using LPRCommon.Utility.ErrorHandler;
using Xunit;

namespace LPRSuite.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void ErrorHandlerWritesTheLogFileAndRaisesNewLoggerEventAtOrAboveItsLevel()
        {
            // GetTempFileName creates the empty file itself, so the handler logs into an existing
            // file, which the finally block deletes.
            string file = Path.GetTempFileName();
            string seen = null;
            // Keeps only the message of the last event, so it stays null while nothing at or above
            // the level has been logged.
            NewErrorHandlerEventHandler handler = (level, message, details, ex) => seen = message;
            GlobalErrorHandler.FileName = file;
            // With the level at Info, the Debug message below is filtered out of both the event
            // and the file, while the ERROR one passes.
            GlobalErrorHandler.Level = LogLevelEnum.Info;
            GlobalErrorHandler.NewLoggerEvent += handler;
            try
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "below the level");
                Assert.Null(seen);
                // The attached TimeoutException is what the count checked below is keyed on, by
                // the full type name that Type.ToString gives.
                GlobalErrorHandler.LogMessage(LogLevelEnum.ERROR, "camera lost", new TimeoutException("t"));
                Assert.Equal("camera lost", seen);
                string log = File.ReadAllText(file);
                Assert.Contains("camera lost", log);
                Assert.DoesNotContain("below the level", log);
                // At least one rather than exactly one, because the static handler may already
                // have counted this type from earlier logging in the same process.
                Assert.True(GlobalErrorHandler.GetExceptionCount(typeof(TimeoutException).ToString()) >= 1);
            }
            finally
            {
                // The handler is static, so a subscriber left behind would go on writing into this
                // test's captured local after the test ends.
                GlobalErrorHandler.NewLoggerEvent -= handler;
                GlobalErrorHandler.FileName = null;
                File.Delete(file);
            }
        }

        [Fact]
        public void CriticalErrorsPastTheLimitSetTheShutdownFlag()
        {
            GlobalErrorHandler.ShutdownErrorOccurred = false;
            // Twenty decrements bring a count left by earlier tests back to its lowest value
            // before counting up to the limit.
            for (int i = 0; i < 20; i++)
                GlobalErrorHandler.DecrementCriticalErrorCount();
            for (int i = 0; i < GlobalErrorHandler.CriticalErrorLimit; i++)
                GlobalErrorHandler.CriticalErrorOccurred();
            Assert.False(GlobalErrorHandler.ShutdownErrorOccurred);
            // Worked with a limit of L: L errors, then one decrement leaves L-1; one more makes L
            // again, still no shutdown; the next makes L+1, past the limit, which sets the flag.
            GlobalErrorHandler.DecrementCriticalErrorCount();
            GlobalErrorHandler.CriticalErrorOccurred();
            Assert.False(GlobalErrorHandler.ShutdownErrorOccurred);
            GlobalErrorHandler.CriticalErrorOccurred();
            Assert.True(GlobalErrorHandler.ShutdownErrorOccurred);
            // The flag is static, so it is cleared again for the tests that follow.
            GlobalErrorHandler.ShutdownErrorOccurred = false;
        }

        [Fact]
        public void StringEncryptionRoundTripsAConfigPasswordAndMarksIt()
        {
            var enc = new StringEncryptionClass("site-password");
            string cipher = enc.Encrypt("s3cret");
            // The EN: prefix is what lets IsEncrypted tell a stored encrypted value from a plain
            // one.
            Assert.StartsWith("EN:", cipher);
            Assert.True(enc.IsEncrypted(cipher));
            Assert.False(enc.IsEncrypted("s3cret"));
            // A second instance built with the same password decrypts it, so the cipher text
            // depends only on that password, not on the encrypting instance.
            Assert.Equal("s3cret", new StringEncryptionClass("site-password").Decrypt(cipher));
        }

        [Fact]
        public void CLEPlateReadSerialisesWithItsDataContractNamesAndDropsNulls()
        {
            // Only InstanceID is set; TimeStamp being absent from the XML shows that null members
            // are left out.
            var read = new PlateRead { InstanceID = 42 };
            var ser = new DataContractSerializer(typeof(PlateRead));
            using (var ms = new MemoryStream())
            {
                ser.WriteObject(ms, read);
                string xml = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                Assert.Contains("<PlateRead", xml);
                Assert.Contains("http://utmc.uk.com/anpr/schema_1-2", xml);
                Assert.Contains("<InstanceID>42</InstanceID>", xml);
                Assert.DoesNotContain("TimeStamp", xml);
                // Rewinds so the same serializer reads back what it has just written; 42UL matches
                // InstanceID's unsigned long type.
                ms.Position = 0;
                Assert.Equal(42UL, ((PlateRead)ser.ReadObject(ms)).InstanceID);
            }
        }
    }
}
