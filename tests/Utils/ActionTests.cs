/*
 * Exercises the action framework with small test actions. InstantAction finishes inside its own
 * execution, PendingAction and LockedAction finish only when the test calls Finish, and
 * ListManager records whether its run ended in success or failure. The tests combine these in
 * composites, dependencies, background runners, the scheduler and resource locks, and use events
 * with five-second waits or short sleeps to observe states reached on other threads. The final
 * test checks the locking rules of single, counting, composite and dependent resources without any
 * actions.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Talvovik.Common.Utils;
using Talvovik.Tests.Rs232;
using Xunit;

namespace Talvovik.Tests.Utils
{
    /// <summary>An action that finishes as soon as it is executed, or fails when asked to.</summary>
    class InstantAction : ActionBase
    {
        /// <summary>
        /// Null makes the action complete; any exception is reported as its failure.
        /// </summary>
        readonly Exception m_failure;

        public InstantAction(Exception failure = null)
        {
            m_failure = failure;
        }

        /// <summary>
        /// Start, failure and finish all happen inside this call, so Execute already returns the
        /// final state: Completed, or Error when a failure was given.
        /// </summary>
        protected override void DoExecute()
        {
            FireOnBeforeActionStart();
            // Set before the finish fires, so listeners and the returned state already see it.
            FailureException = m_failure;
            FireActionFinished();
        }

        protected override void StopInternal()
        {
        }

        public override void Dispose()
        {
        }
    }

    /// <summary>An action that starts and finishes only when Finish is called.</summary>
    class PendingAction : ActionBase
    {
        /// <summary>
        /// Only announces the start; the action stays Started until the test calls Finish.
        /// </summary>
        protected override void DoExecute()
        {
            FireOnBeforeActionStart();
        }

        public void Finish(Exception failure = null)
        {
            // The failure is stored before the finish fires; an ActionDepends waiting on this
            // action reports it as the inner exception of its own failure.
            FailureException = failure;
            FireActionFinished();
        }

        protected override void StopInternal()
        {
        }

        public override void Dispose()
        {
        }
    }

    /// <summary>An action that holds its resource while running.</summary>
    class LockedAction : ActionResourceLock
    {
        public LockedAction(ILockingResource resource) : base(resource)
        {
        }

        protected override ActionState ExecuteInternal()
        {
            // Returning Started keeps the action running, and its resource held, until Finish is
            // called.
            return ActionState.Started;
        }

        public void Finish()
        {
            FireActionFinished();
        }

        protected override void StopInternal()
        {
        }

        public override void Dispose()
        {
        }
    }

    /// <summary>A manager over a fixed list of actions, recording how it ended.</summary>
    class ListManager : ActionManagerBase<IAction>
    {
        readonly int m_id;
        public Exception Finished;
        public bool Succeeded;

        public ListManager(int id, params IAction[] actions)
        {
            m_id = id;
            // The actions given at construction are the manager's whole list.
            AddAction(actions);
        }

        public override int ID { get { return m_id; } }

        public override bool Critical { get { return false; } }

        protected override void OnFinishSuccess()
        {
            // The scheduler test reads this flag; OnFailure stores the exception in Finished
            // instead.
            Succeeded = true;
        }

        protected override void OnFailure(Exception exception)
        {
            Finished = exception;
        }

        protected override void OnFinishedInternal(Exception failureException)
        {
        }
    }

    class CountingProgressibleAction : ProgressibleAction
    {
        public int Steps;
        public int StepDelay;

        /// <summary>
        /// Three steps, each reporting progress i+1 of 3 and then sleeping StepDelay; at 100 ms per
        /// step the run takes about 300 ms, long enough to be stopped partway.
        /// </summary>
        protected override void DoExecute()
        {
            for (int i = 0; i < 3; i++)
            {
                Steps++;
                OnTaskInProgress(this, new ProgressTaskEventArgs(i + 1, 3, "step"));
                Thread.Sleep(StepDelay);
            }
            FireActionFinished();
        }

        protected override void StopInternal()
        {
        }

        public override void Dispose()
        {
        }
    }

    class SleepInvoker : ActionWithInvoker
    {
        public int Calls;

        /// <summary>
        /// The base class runs this delegate when the action executes; the test expects Started
        /// from Execute, one call, then Completed.
        /// </summary>
        protected override ThreadStart Invoker { get; set; }

        public SleepInvoker()
        {
            // The delegate runs apart from the test thread, so the counter is incremented
            // atomically.
            Invoker = () => { Thread.Sleep(30); Interlocked.Increment(ref Calls); };
        }
    }

    class WorkOnResource : ActionAsyncInvoke
    {
        public bool Worked;

        public WorkOnResource(ILockingResource resource) : base(resource)
        {
        }

        /// <summary>
        /// Runs while the resource is held: during the 30 ms sleep another owner's TryLock fails,
        /// and afterwards it succeeds.
        /// </summary>
        protected override void DoWork()
        {
            Thread.Sleep(30);
            Worked = true;
        }
    }

    /// <summary>A manager whose Stop fails when the scheduler removes it.</summary>
    class FailingStopManager : ListManager
    {
        public FailingStopManager(int id, params IAction[] actions) : base(id, actions)
        {
        }

        /// <summary>
        /// Stops normally through the base first, then throws only for ManagerRemovedException, so
        /// the failure comes just on removal by the scheduler.
        /// </summary>
        public override void Stop(Exception e)
        {
            base.Stop(e);
            if (e is ManagerRemovedException)
                throw new InvalidOperationException("stop failed");
        }
    }

    /// <summary>Actions, action managers with the scheduler, resource locks.</summary>
    public class ActionTests
    {
        /// <summary>
        /// Returns false after five seconds instead of hanging, and the assert reports it.
        /// </summary>
        static bool Wait(ManualResetEvent e)
        {
            return e.WaitOne(5000);
        }

        [Fact]
        public void ActionsFinishAloneInParallelAfterDependenciesAndInTheBackground()
        {
            var instant = new InstantAction();
            Assert.Equal(ActionState.Completed, instant.Execute());
            Assert.True(instant.Finished);
            Assert.Equal(ActionState.Error, new InstantAction(new Exception("no")).Execute());

            // a parallel composite finishes once every child has
            var first = new PendingAction();
            var second = new PendingAction();
            var composite = new ActionCompositeAsync(first, second);
            int starts = 0;
            // Counts start notifications; the composite announces its own start once, not once per
            // child.
            composite.OnBeforeActionStart += x => starts++;
            var compositeDone = new ManualResetEvent(false);
            composite.ActionFinished += x => compositeDone.Set();
            Assert.Equal(ActionState.Started, composite.Execute());
            Assert.Equal(1, starts);
            first.Finish();
            // With one child still pending, the composite must not finish within 50 ms.
            Assert.False(compositeDone.WaitOne(50));
            second.Finish();
            Assert.True(Wait(compositeDone));
            Assert.Equal(ActionState.Completed, composite.State);

            // a dependent action completes after all it depends on
            var a = new PendingAction();
            var b = new PendingAction();
            // The dependencies are started before the dependent action executes.
            a.Execute();
            b.Execute();
            var depends = new ActionDepends(a, b);
            Assert.Equal(ActionState.Started, depends.Execute());
            a.Finish();
            // With one dependency still pending the dependent action stays Started; it completes
            // inside b's Finish call, so its state is checked with no wait.
            Assert.Equal(ActionState.Started, depends.State);
            b.Finish();
            Assert.Equal(ActionState.Completed, depends.State);

            // the dependency that finishes last fails: the dependent action ends in Error
            var c = new PendingAction();
            var d = new PendingAction();
            c.Execute();
            d.Execute();
            var failingDepends = new ActionDepends(c, d);
            failingDepends.Execute();
            c.Finish();
            d.Finish(new Exception("dependency failed"));
            Assert.Equal(ActionState.Error, failingDepends.State);
            // The dependency's failure is wrapped: it appears as the inner exception of the
            // dependent action's failure.
            Assert.Equal("dependency failed", failingDepends.FailureException.InnerException.Message);

            // invoker, resource-locked async and BackgroundWorker actions
            var invoker = new SleepInvoker();
            var invokerDone = new ManualResetEvent(false);
            invoker.ActionFinished += x => invokerDone.Set();
            Assert.Equal(ActionState.Started, invoker.Execute());
            Assert.True(Wait(invokerDone));
            Assert.Equal(1, invoker.Calls);
            Assert.Equal(ActionState.Completed, invoker.State);

            var resource = new LockingResource();
            var work = new WorkOnResource(resource);
            var workDone = new ManualResetEvent(false);
            work.ActionFinished += x => workDone.Set();
            Assert.Equal(ActionState.Started, work.Execute());
            // While the work runs, the resource belongs to the action, so the test as another
            // owner is refused.
            Assert.False(resource.TryLock(this));
            Assert.True(Wait(workDone));
            Assert.True(work.Worked);
            // Once the work ends the resource is free again; the test now holds it, so a new
            // action on it reports Blocked.
            Assert.True(resource.TryLock(this));
            Assert.Equal(ActionState.Blocked, new WorkOnResource(resource).Execute());
            // stopped while it works, it finishes once
            var stopped = new WorkOnResource(new LockingResource());
            int finishes = 0;
            stopped.ActionFinished += x => Interlocked.Increment(ref finishes);
            stopped.Execute();
            // Stopped during its 30 ms of work; the 200 ms sleep outlasts the work, and the action
            // must still have finished exactly once, in Error.
            stopped.Stop();
            Thread.Sleep(200);
            Assert.Equal(1, finishes);
            Assert.Equal(ActionState.Error, stopped.State);

            var progressible = new CountingProgressibleAction();
            var background = new AsyncAction(progressible);
            var backgroundDone = new ManualResetEvent(false);
            background.ActionFinished += x => backgroundDone.Set();
            Assert.Equal(ActionState.Started, background.Execute());
            Assert.True(Wait(backgroundDone));
            Assert.Equal(3, progressible.Steps);
            Assert.Equal(ActionState.Completed, background.State);
            // stopped while it works, it cancels the wrapped action and finishes once
            var slowSteps = new CountingProgressibleAction { StepDelay = 100 };
            var slow = new AsyncAction(slowSteps);
            int slowFinishes = 0;
            slow.ActionFinished += x => Interlocked.Increment(ref slowFinishes);
            slow.Execute();
            Thread.Sleep(50);
            // Stopped about 50 ms in, during the first step's delay; the 500 ms sleep covers the
            // rest, after which the wrapper has finished once and the wrapped action reports
            // Canceled.
            slow.Stop();
            Thread.Sleep(500);
            Assert.Equal(1, slowFinishes);
            Assert.Equal(TaskState.Canceled, slowSteps.TaskLastState);

            var wrapped = new AsyncActionWrapper<InstantAction>(new InstantAction());
            var wrappedDone = new ManualResetEvent(false);
            wrapped.ActionFinished += x => wrappedDone.Set();
            wrapped.Execute();
            Assert.True(Wait(wrappedDone));
            // The wrapped instant action finishes on its own; the wrapper ends finished with no
            // failure.
            Assert.True(wrapped.Finished);
            Assert.Null(wrapped.FailureException);
        }

        [Fact]
        public void SchedulerRunsManagersToTheEndAndDetectsDeadlock()
        {
            var log = SerialDevice.OpenLogger();
            var one = new ListManager(1, new InstantAction(), new InstantAction());
            var two = new ListManager(2, new InstantAction());
            var scheduler = new ActionsScheduler("test", true, log);
            var finishedAll = new ManualResetEvent(false);
            scheduler.FinishedAll += (s, e) => finishedAll.Set();
            // Both managers run under one scheduler; FinishedAll fires once both lists are done.
            scheduler.Start(one, two);
            Assert.True(Wait(finishedAll));
            Assert.True(one.Succeeded);
            Assert.True(two.Succeeded);
            scheduler.Finish();

            // a removed manager whose Stop throws does not end the scheduling
            var first = new PendingAction();
            var second = new PendingAction();
            var removal = new ActionsScheduler("removal", true, log);
            var finishedAfterRemoval = new ManualResetEvent(false);
            removal.FinishedAll += (s, e) => finishedAfterRemoval.Set();
            // The sleeps let the scheduler start both managers and handle each finish in turn;
            // FinishedAll must still fire after FailingStopManager's Stop throws on removal.
            removal.Start(new FailingStopManager(5, first), new ListManager(6, second));
            Thread.Sleep(100);
            first.Finish();
            Thread.Sleep(100);
            second.Finish();
            Assert.True(Wait(finishedAfterRemoval));
            removal.Finish();

            // each manager waits for the resource the other's holder keeps
            var r1 = new LockingResource();
            var r2 = new LockingResource();
            var holderOfR1 = new LockedAction(r1);
            var holderOfR2 = new LockedAction(r2);
            // The holders take r1 and r2 outside any manager and keep them until Finish.
            holderOfR1.Execute();
            holderOfR2.Execute();
            var waitsForR2 = new ListManager(3, new LockedAction(r2));
            var waitsForR1 = new ListManager(4, new LockedAction(r1));
            var deadlocked = new ScheduledDeadlock(log);
            // Manager 3 needs r2 and manager 4 needs r1, both kept by holders that never finish,
            // so neither manager can go on and the scheduler raises DeadlockDetected.
            deadlocked.Scheduler.Start(waitsForR2, waitsForR1);
            Assert.True(Wait(deadlocked.Detected));
            deadlocked.Scheduler.Stop();
            holderOfR1.Finish();
            // After the scheduler is stopped and r1's holder finishes, r1 is free to a new owner.
            Assert.True(r1.TryLock(this));
        }

        /// <summary>
        /// Pairs a scheduler with an event that DeadlockDetected sets, so the test can wait for
        /// detection.
        /// </summary>
        sealed class ScheduledDeadlock
        {
            public readonly ActionsScheduler Scheduler;
            public readonly ManualResetEvent Detected = new ManualResetEvent(false);

            public ScheduledDeadlock(ILog log)
            {
                Scheduler = new ActionsScheduler("deadlock", true, log);
                Scheduler.DeadlockDetected += (s, e) => Detected.Set();
            }
        }

        [Fact]
        public void ResourcesLockForOneOwnerOrUpToACountOrAllTogether()
        {
            object a = new object(), b = new object(), c = new object();
            var single = new LockingResource();
            Assert.True(single.TryLock(a));
            // The same owner may lock again; a different owner is refused.
            Assert.True(single.TryLock(a));
            Assert.False(single.TryLock(b));
            // Release by a non-owner has no effect; only the owner's release frees the resource.
            single.Release(b);
            Assert.False(single.TryLock(b));
            single.Release(a);
            Assert.True(single.TryLock(b));

            // Up to two distinct owners may hold it; a third is refused until one of them
            // releases.
            var counter = new LockingResourceCounter(2);
            Assert.True(counter.TryLock(a));
            Assert.True(counter.TryLock(b));
            Assert.False(counter.TryLock(c));
            counter.Release(a);
            Assert.True(counter.TryLock(c));

            // a composite takes all of its resources or none
            var first = new LockingResource();
            var second = new LockingResource();
            var both = new LockResourceComposite(first, second);
            second.TryLock(c);
            // second is held by c, so the composite fails, and first stays free for b afterwards:
            // nothing was locked partially.
            Assert.False(both.TryLock(a));
            Assert.True(first.TryLock(b));
            first.Release(b);
            second.Release(c);
            Assert.True(both.TryLock(a));
            // After the composite succeeds, both its parts belong to a until the composite
            // releases them.
            Assert.False(first.TryLock(b));
            both.Release(a);
            Assert.True(first.TryLock(b));

            // a dependent resource locks only while the resources it depends on are held
            var notifier = new LockingResourceNotifier();
            int acquired = 0;
            notifier.OnLockAcquired += (s, e) => acquired++;
            var dependent = new LockingResourceDepndent(notifier);
            bool? state = null;
            dependent.OnDependentResourcesStateChange += (s, e) => state = e.Success;
            // Refused while the notifier it depends on is unheld.
            Assert.False(dependent.TryLock(a));
            // Locking the notifier raises OnLockAcquired once and reports success to the dependent
            // resource.
            Assert.True(notifier.TryLock(b));
            Assert.True(notifier.isLocked());
            Assert.Equal(1, acquired);
            Assert.True(state);
            Assert.True(dependent.TryLock(a));
            int failures = 0;
            notifier.OnFailure += (s, e) => failures++;
            // A failure on the dependent resource reaches the notifier's OnFailure handlers and
            // flips the reported state to false.
            dependent.NotifyFailure();
            Assert.Equal(1, failures);
            Assert.False(state);
            // its holder asking again while the resource it depends on is free keeps the lock
            notifier.Release(b);
            dependent.TryLock(a);
            Assert.True(notifier.TryLock(b));
            // c is refused: a still holds the dependent resource after asking again.
            Assert.False(dependent.TryLock(c));
        }
    }
}
