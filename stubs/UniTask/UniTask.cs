// Stand-in for the UniTask library (Cysharp.Threading.Tasks): awaitable tasks resumed inline or on the engine's player loop.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Only Update exists here; UniTask also has the other player loop phases, such as
    /// Initialization, FixedUpdate and PostLateUpdate.
    /// </summary>
    public enum PlayerLoopTiming { Update }

    public readonly struct AsyncUnit
    {
        public static readonly AsyncUnit Default = new AsyncUnit();

        public override string ToString() => "()";
    }

    /// <summary>The state of one pending task; its continuations run inline, in order, when it completes.</summary>
    internal sealed class UniTaskSource<T>
    {
        List<Action> m_Continuations = new List<Action>();
        ExceptionDispatchInfo m_Error;
        T m_Result;

        public bool IsCompleted { get; private set; }

        public void SetResult(T result)
        {
            m_Result = result;
            Complete();
        }

        public void SetException(Exception error)
        {
            m_Error = ExceptionDispatchInfo.Capture(error);
            Complete();
        }

        void Complete()
        {
            if (IsCompleted) return;
            IsCompleted = true;
            List<Action> continuations = m_Continuations;
            m_Continuations = null;
            foreach (Action c in continuations) c();
        }

        public void OnCompleted(Action continuation)
        {
            if (IsCompleted) continuation();
            else m_Continuations.Add(continuation);
        }

        public T GetResult()
        {
            m_Error?.Throw();
            return m_Result;
        }
    }

    /// <summary>Runs the tasks' per-frame checks from the engine's frame hook (Update phase); a check returns false when done.</summary>
    internal static class PlayerLoopRunner
    {
        static readonly List<Func<bool>> s_Items = new List<Func<bool>>();

        static PlayerLoopRunner() { Runtime.FrameUpdate += Run; }

        public static void Add(Func<bool> item) => s_Items.Add(item);

        static void Run()
        {
            foreach (Func<bool> item in s_Items.ToArray())
            {
                bool keep;
                try { keep = item(); }
                catch (Exception e) { Debug.LogException(e); keep = false; }
                if (!keep) s_Items.Remove(item);
            }
        }

        /// <summary>A task that completes on the first frame the check returns true (canceled by the token).</summary>
        public static UniTask Until(Func<bool> done, CancellationToken cancellationToken)
        {
            var source = new UniTaskSource<AsyncUnit>();
            Add(() =>
            {
                if (cancellationToken.IsCancellationRequested) source.SetException(new OperationCanceledException(cancellationToken));
                else
                {
                    bool finished;
                    try { finished = done(); }
                    catch (Exception e)
                    {
                        source.SetException(e);
                        return false;
                    }
                    if (!finished) return true;
                    source.SetResult(AsyncUnit.Default);
                }
                return false;
            });
            return new UniTask(source);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly UniTaskSource<AsyncUnit> m_Source;

        internal UniTask(UniTaskSource<AsyncUnit> source) { m_Source = source; }

        public static UniTask CompletedTask => default;

        /// <summary>Completes on the first frame (Update phase) the predicate returns true.</summary>
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            PlayerLoopRunner.Until(predicate, cancellationToken);

        public Awaiter GetAwaiter() => new Awaiter(m_Source);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTaskSource<AsyncUnit> m_Source;

            internal Awaiter(UniTaskSource<AsyncUnit> source) { m_Source = source; }

            public bool IsCompleted => m_Source == null || m_Source.IsCompleted;

            public void GetResult() => m_Source?.GetResult();

            public void OnCompleted(Action continuation)
            {
                if (m_Source == null) continuation();
                else m_Source.OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly UniTaskSource<T> m_Source;
        readonly T m_Result;

        internal UniTask(UniTaskSource<T> source) { m_Source = source; m_Result = default; }

        internal UniTask(T result) { m_Source = null; m_Result = result; }

        public Awaiter GetAwaiter() => new Awaiter(this);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask<T> m_Task;

            internal Awaiter(UniTask<T> task) { m_Task = task; }

            public bool IsCompleted => m_Task.m_Source == null || m_Task.m_Source.IsCompleted;

            public T GetResult() => m_Task.m_Source == null ? m_Task.m_Result : m_Task.m_Source.GetResult();

            public void OnCompleted(Action continuation)
            {
                if (m_Task.m_Source == null) continuation();
                else m_Task.m_Source.OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    /// <summary>Builds the UniTask&lt;T&gt; of an async method; the method resumes inline when what it awaits completes.</summary>
    public struct AsyncUniTaskMethodBuilder<T>
    {
        sealed class Runner<TStateMachine> where TStateMachine : IAsyncStateMachine
        {
            public TStateMachine m_Machine;

            public void Run() => m_Machine.MoveNext();
        }

        UniTaskSource<T> m_Source;
        Action m_MoveNext;
        T m_Result;

        public static AsyncUniTaskMethodBuilder<T> Create() => default;

        internal UniTaskSource<T> Source => m_Source;

        // A method that finished without suspending has no source: its result is returned as is.
        public UniTask<T> Task => m_Source != null ? new UniTask<T>(m_Source) : new UniTask<T>(m_Result);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult(T result)
        {
            if (m_Source == null) m_Result = result;
            else m_Source.SetResult(result);
        }

        public void SetException(Exception exception)
        {
            if (m_Source == null) m_Source = new UniTaskSource<T>();
            m_Source.SetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(MoveNextAction(ref stateMachine));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(MoveNextAction(ref stateMachine));
        }

        // On the first suspension the state machine is copied once into a runner; it holds this builder's source and action.
        Action MoveNextAction<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            if (m_MoveNext == null)
            {
                if (m_Source == null) m_Source = new UniTaskSource<T>();
                var runner = new Runner<TStateMachine>();
                m_MoveNext = runner.Run;
                runner.m_Machine = stateMachine;
            }
            return m_MoveNext;
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        AsyncUniTaskMethodBuilder<AsyncUnit> m_Core;

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task => new UniTask(m_Core.Source);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult() => m_Core.SetResult(AsyncUnit.Default);

        public void SetException(Exception exception) => m_Core.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            m_Core.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            m_Core.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public static class UniTaskExtensions
    {
        /// <summary>Runs the task without awaiting it; an exception it ends with is logged (a cancellation is not).</summary>
        public static void Forget(this UniTask task)
        {
            UniTask.Awaiter awaiter = task.GetAwaiter();
            awaiter.OnCompleted(() =>
            {
                try { awaiter.GetResult(); }
                catch (OperationCanceledException) { }
                catch (Exception e) { Debug.LogException(e); }
            });
        }

        /// <summary>Emits one AsyncUnit and completes when the task does, or fails with its exception.</summary>
        public static IObservable<AsyncUnit> ToObservable(this UniTask task) =>
            System.Reactive.Linq.Observable.Create<AsyncUnit>(observer =>
            {
                UniTask.Awaiter awaiter = task.GetAwaiter();
                awaiter.OnCompleted(() =>
                {
                    try { awaiter.GetResult(); }
                    catch (Exception e)
                    {
                        observer.OnError(e);
                        return;
                    }
                    observer.OnNext(AsyncUnit.Default);
                    observer.OnCompleted();
                });
                return System.Reactive.Disposables.Disposable.Empty;
            });
    }

    public static class UnityAsyncExtensions
    {
        /// <summary>Lets `await` take an AsyncOperation: the method resumes when the operation completes.</summary>
        public static AsyncOperationAwaiter GetAwaiter(this AsyncOperation asyncOperation) => new AsyncOperationAwaiter(asyncOperation);

        /// <summary>A task that completes on the first frame (Update phase) the operation is done, reporting its progress each frame.</summary>
        public static UniTask ToUniTask(this AsyncOperation asyncOperation, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            if (asyncOperation.isDone) return UniTask.CompletedTask;
            // The timing argument is not used, here or in WaitUntil: checks always run in the
            // Update phase, where UniTask runs them in the phase asked for.
            return PlayerLoopRunner.Until(() =>
            {
                progress?.Report(asyncOperation.progress);
                return asyncOperation.isDone;
            }, cancellationToken);
        }

        public readonly struct AsyncOperationAwaiter : ICriticalNotifyCompletion
        {
            readonly AsyncOperation m_Operation;

            public AsyncOperationAwaiter(AsyncOperation asyncOperation) { m_Operation = asyncOperation; }

            public bool IsCompleted => m_Operation.isDone;

            public void GetResult() { }

            public void OnCompleted(Action continuation) => m_Operation.completed += _ => continuation();

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }
}
