/*
 * Checks how the exception types build their message, fault text and level. It also checks how
 * Notify, Rethrow and Emerge hand an exception to an IExceptionMedia. RecordingMedia logs the name
 * of each media call, so a test can assert which call happened and how many times.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace ZwBase.Tests
{
    public class ExceptionTests
    {
        /// <summary>
        /// SystemNoise and Noise answer Retry, so a test can tell the media's answer apart from one
        /// that Notify produces itself.
        /// </summary>
        private class RecordingMedia : IExceptionMedia
        {
            public readonly List<string> Calls = new List<string>();

            public ExceptionResult SystemNoise(Exception se) { Calls.Add("SystemNoise"); return ExceptionResult.Retry; }
            public ExceptionResult Noise(IException e) { Calls.Add("Noise"); return ExceptionResult.Retry; }
            public void RecordSilently(IException e) { Calls.Add("RecordSilently"); }
            public void RecordEvent(string message) { Calls.Add("RecordEvent"); }
            public void RecordWarning(string message) { Calls.Add("RecordWarning"); }
            public void RecordError(string message) { Calls.Add("RecordError"); }
        }

        [Fact]
        public void ExceptionsCarryTheirSourceFaultAndLevel()
        {
            var arg = new InvalidArgException("Parser", "Read", "count");
            // The message is source.method, then the fault text, then a colon and the exception's
            // own description. A fatal level gives the fault text "fatal error" and Recoverable
            // gives "error".
            Assert.Equal("Parser.Read fatal error: Invalid args : count", arg.Message);
            Assert.Equal(FaultLevel.fatal, arg.Level);
            Assert.Equal("fatal error", arg.Fault);

            var missing = new FileNotExistsException("Loader", "Open", "a.txt");
            Assert.Equal("Loader.Open error: file : \"a.txt\" does not exist", missing.Message);
            Assert.Equal(FaultLevel.Recoverable, missing.Level);
            Assert.Equal("error", missing.Fault);
        }

        [Theory]
        [InlineData(FaultLevel.Recoverable, "RecordSilently", ExceptionResult.Ignore)]
        [InlineData(FaultLevel.fatal, "Noise", ExceptionResult.Retry)]
        public void NotifyReachesTheMediaOnce(FaultLevel level, string call, ExceptionResult result)
        {
            var media = new RecordingMedia();
            var e = new ZwException("Parser", "Read", "bad input", level);
            // A Recoverable fault goes to RecordSilently and Notify answers Ignore itself, while a
            // fatal one goes to Noise and passes on the media's Retry. A second Notify answers
            // Ignore and does not reach the media again.
            Assert.Equal(result, e.Notify(media));
            Assert.Equal(ExceptionResult.Ignore, e.Notify(media));
            Assert.Equal(new[] {call}, media.Calls);
        }

        [Fact]
        public void NotifyWithoutMediaAborts()
        {
            // With no media at all, Notify answers Abort.
            Assert.Equal(ExceptionResult.Abort, new ZwException("Parser", "Read", "bad input", FaultLevel.Ignorable).Notify(null));
        }

        [Fact]
        public void RethrowThrowsTheSameExceptionMarkedHandled()
        {
            var media = new RecordingMedia();
            var e = new LogicalException("Parser", "Read", "bad order");
            // Rethrow throws the very same instance, marked handled. Emerge on a handled exception
            // then answers Ignore without calling the media.
            var thrown = Assert.Throws<LogicalException>(() => e.Rethrow());
            Assert.Same(e, thrown);
            Assert.True(thrown.IsHandled);
            Assert.Equal(ExceptionResult.Ignore, thrown.Emerge(media));
            Assert.Empty(media.Calls);
        }
    }
}
