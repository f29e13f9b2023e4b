/*
 * Tests the initialization framework: steps that run, fail or skip, and a composite that runs them
 * in order and relays their events. It also covers components that build step lists, progress and
 * busy reporting, and the forwarding of errors and exceptions. Step, Component, Switch and Pane
 * are minimal implementations whose counters and call lists show what the framework invoked and in
 * which order. Events are gathered into lists and compared with expected sequences, so the order
 * of calls within each fact matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Talvovik.Common.Utils;
using Talvovik.Tests.Rs232;
using Xunit;

namespace Talvovik.Tests.Utils
{
    /// <summary>An initialization step that succeeds, fails with an exception, or skips itself.</summary>
    class Step : InitializationObjectBase
    {
        /// <summary>
        /// Thrown from InitInternal when set, so the base class records the step as failed.
        /// </summary>
        readonly Exception m_failure;
        readonly bool m_skip;
        /// <summary>
        /// Counts every InitInternal call, failed ones included; the composite tests use it to see
        /// which steps ran and how often.
        /// </summary>
        public int Runs;
        public int Terminations;

        /// <summary>
        /// Every step shares the group name, so the ID alone tells steps apart in the event lists.
        /// </summary>
        public Step(string id, Exception failure = null, bool skip = false)
            : base(null, null, new InitializationIdentityObjectBase("group", id, 1, 2))
        {
            m_failure = failure;
            m_skip = skip;
            Description = id + " description";
        }

        /// <summary>
        /// A thrown exception is left for the base class, which the test shows storing it in Error
        /// with state Error. A skip sets the state field directly instead of throwing.
        /// </summary>
        protected override void InitInternal()
        {
            Runs++;
            if (m_failure != null)
                throw m_failure;
            if (m_skip)
                m_taskLastState = TaskState.Skipped;
        }

        protected override void TerminateInternal()
        {
            Terminations++;
        }
    }

    /// <summary>
    /// Fail raises the component's error event so tests can inject an error. Both steps are added
    /// under the key startup.
    /// </summary>
    class Component : SystemComponentBase
    {
        public void Fail(IError error)
        {
            OnErrorEventOccured(error);
        }

        protected override void CreateInitializationListInternal()
        {
            AddInitializationsToList(new Step("a"), "startup");
            AddInitializationsToList(new Step("b"), "startup");
        }
    }

    /// <summary>
    /// Records the order of calls, so the test can see that Restart terminates first and then
    /// inits.
    /// </summary>
    class Switch : InitializableObjectBase
    {
        public readonly List<string> Calls = new List<string>();

        public override void Init()
        {
            Calls.Add("init");
        }

        public override void Terminate()
        {
            Calls.Add("terminate");
        }
    }

    class Pane : ITaskControl
    {
        public readonly List<string> Calls = new List<string>();
        public event EventHandler TaskStartRequested;
        public event EventHandler TaskStopRequested;

        /// <summary>
        /// The selected event is invoked directly, so the ProgressHandler built on this pane must
        /// already have subscribed.
        /// </summary>
        public void Press(bool start)
        {
            (start ? TaskStartRequested : TaskStopRequested)(this, EventArgs.Empty);
        }

        public void StartProgress()
        {
            Calls.Add("start");
        }

        public void StopProgress()
        {
            Calls.Add("stop");
        }

        /// <summary>
        /// Formats as current/total, then the description; for example 4 of 10 gives "4/10
        /// scanning".
        /// </summary>
        public void SendProgress(int total, int current, string description)
        {
            Calls.Add(string.Format("{0}/{1} {2}", current, total, description));
        }
    }

    /// <summary>Initialization steps, progress and busy reporting, errors and exception handling.</summary>
    public class InitializationTests
    {
        [Fact]
        public void CompositeRunsStepsInOrderAndStopsAtTheFirstFailure()
        {
            var ok = new Step("ok");
            var skipped = new Step("skipped", skip: true);
            var failing = new Step("failing", new InvalidOperationException("no device"));
            var never = new Step("never");
            var composite = new CompositeInitalizationObject(null, null, new InitializationIdentityObjectBase("g", "all", 0, 0));
            composite.RegisterInitializationObjects(ok, skipped, failing, never);
            // Registering a step that is already in the composite throws, so each step appears
            // once.
            Assert.Throws<Exception>(() => composite.RegisterInitializationObjects(ok));
            var finished = new List<string>();
            var failed = new List<string>();
            composite.TaskFinished += (s, e) => finished.Add(((IInitializationObject)s).ID);
            composite.TaskFailed += (s, e) => failed.Add(((IInitializationObject)s).ID);

            // ok finishes, skipped raises neither event, and failing fails. The failure stops the
            // run, so never does not run, and the composite then reports its own failure as "all".
            composite.Init();
            Assert.Equal(new[] { "ok" }, finished);
            Assert.Equal(new[] { "failing", "all" }, failed);
            Assert.Equal(0, never.Runs);
            Assert.Equal(TaskState.Ok, ok.TaskLastState);
            Assert.Equal(TaskState.Error, failing.TaskLastState);
            Assert.IsType<InvalidOperationException>(failing.Error.ErrorException);
            Assert.False(composite.InitializationStarted);

            // With failing removed, Restart terminates the steps and then runs Init again. ok is
            // terminated once, never runs for the first time, and the test counts four
            // TaskTerminated events.
            composite.UnregisterInitializationObjects(failing);
            var terminated = 0;
            composite.TaskTerminated += (s, e) => terminated++;
            composite.Restart();
            Assert.Equal(1, never.Runs);
            Assert.Equal(1, ok.Terminations);
            Assert.Equal(4, terminated);
            Assert.Equal("all", composite.ID);
            Assert.Equal("g", composite.GroupID);

            var canceled = 0;
            ok.TaskCanceled += (s, e) => canceled++;
            // Cancel raises TaskCanceled once and leaves the step in state Canceled.
            ok.Cancel();
            Assert.Equal(1, canceled);
            Assert.Equal(TaskState.Canceled, ok.TaskLastState);

            // The decorator keeps the wrapped step's ID. Run inside another composite, ok runs a
            // third time, after the first Init and the Restart, and its finish event is relayed
            // under its own ID.
            var decorated = new ReportDescriptionObjectDecorator("column", ok, "value", true);
            Assert.Equal("ok", decorated.ID);
            // a composite relays the decorated step's events
            var reporting = new CompositeInitalizationObject(null, null, new InitializationIdentityObjectBase("g", "report", 0, 0));
            reporting.RegisterInitializationObjects(decorated);
            var relayed = new List<string>();
            reporting.TaskFinished += (s, e) => relayed.Add(((IInitializationObject)s).ID);
            reporting.Init();
            Assert.Equal(3, ok.Runs);
            Assert.Contains("ok", relayed);

            var component = new Component();
            // the flat list keeps one step of a type; the named list keeps both
            Assert.Single(component.GetInitializationObjectsList());
            Assert.Equal(2, component.GetInitializationObjectsListByKey("startup").Count);
            var sw = new Switch();
            // Restart on a plain initializable object calls Terminate and then Init.
            sw.Restart();
            Assert.Equal(new[] { "terminate", "init" }, sw.Calls);
        }

        [Fact]
        public void ProgressAndBusyReportingReachTheirListeners()
        {
            var pane = new Pane();
            var progress = new ProgressHandler(pane);
            int starts = 0, stops = 0;
            progress.TaskStartRequested += (s, e) => starts++;
            progress.TaskStopRequested += (s, e) => stops++;
            // ProgressHandler passes each call on to the pane and raises the pane's button events
            // again as its own.
            progress.StartProgress();
            progress.SendProgress(10, 4, "scanning");
            progress.StopProgress();
            pane.Press(true);
            pane.Press(false);
            Assert.Equal(new[] { "start", "4/10 scanning", "stop" }, pane.Calls);
            Assert.Equal(1, starts);
            Assert.Equal(1, stops);

            // The second argument receives the work to run, and start => start() runs it inline.
            // Every Start reports true, but the two Stops give a single false, as the expected
            // list shows.
            var busy = new BusyHandler(SerialDevice.OpenLogger(), start => start());
            var changes = new List<bool>();
            busy.OnBusyChange += changes.Add;
            busy.Start();
            busy.Start();
            busy.Stop();
            busy.Stop();
            Assert.Equal(new[] { true, true, false }, changes);

            // Progress steps 1, 2 and 3 must all arrive before Execute returns, since the list is
            // checked right after.
            var action = new CountingProgressibleAction();
            var steps = new List<int>();
            action.TaskInProgress += (s, e) => steps.Add(e.Current);
            action.Execute();
            Assert.Equal(new[] { 1, 2, 3 }, steps);
        }

        [Fact]
        public void ErrorsAreForwardedAndExceptionsLogged()
        {
            var errors = new ErrorableComposite();
            var component = new Component();
            // Registering the same component twice keeps one registration: one error gives one
            // event with the component as sender, and one unregister removes it entirely.
            errors.RegisterErrorable(component);
            errors.RegisterErrorable(component);
            var received = new List<object>();
            errors.ErrorOccured += (s, e) => received.Add(s);
            var error = new Error(new Exception("x"), "x failed", ErrorState.Initialization);
            component.Fail(error);
            Assert.Equal(new object[] { component }, received);
            errors.UnRegisterErrorable(component);
            component.Fail(error);
            Assert.Single(received);
            Assert.Empty(errors.Errorables);

            string dir = Path.Combine(Path.GetTempPath(), "critical-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var log = SerialDevice.OpenLogger();
            // Set through static properties, so these settings stay in place for later code in the
            // same process.
            ExceptionHandler.Logger = log;
            ExceptionHandler.CriticalLogDir = dir;
            // A warning carries separate user and log texts. The log text must reach both the
            // logger and a new file in the critical-log folder.
            ExceptionHandler.Instance.HandleException(new WarningException("user text", "log text"), false);
            // The logger is closed first so that its file is complete when read.
            log.Close();
            Assert.Contains("log text", File.ReadAllText(log.LogFilename));
            Assert.Contains("log text", File.ReadAllText(Directory.GetFiles(dir)[0]));

            var fatal = new FatalException("user", "log", new IOException("disk"));
            Assert.Equal("user", fatal.UserMassage);
            // The description must include the inner exception's message.
            string description = TalvovikExceptionUtils.CreateExceptionDescription(fatal);
            Assert.Contains("disk", description);
            var troubleshoot = new TroubleShootException("message", "check the cable");
            Assert.Equal("check the cable", troubleshoot.TroubleshootDescription);
            Assert.Contains("b", new AggregateExceptionTalvovik("many", new[] { new Exception("a"), new Exception("b") }).ToString());
        }
    }
}
