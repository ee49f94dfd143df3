// Small working replacement for UniTask (Cysharp.Threading.Tasks), which NuGet does not serve and
// whose npm build needs Unity's player loop. Awaits finish inside the stand-in's frame loop on the
// one thread: Delay on game time, WaitUntil in the first frame its condition holds.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public readonly struct UniTask
    {
        readonly Func<bool> done;
        UniTask(Func<bool> done) { this.done = done; }

        public static UniTask Delay(TimeSpan delay)
        {
            double at = Engine.Now + delay.TotalSeconds;
            return new UniTask(() => Engine.Now >= at - 1e-9);
        }

        public static UniTask WaitUntil(Func<bool> predicate) { return new UniTask(predicate); }

        public Awaiter GetAwaiter() { return new Awaiter(done); }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Func<bool> done;
            internal Awaiter(Func<bool> done) { this.done = done; }
            /// <summary>
            /// Always false, unlike UniTask, whose awaiter reports true once its source has
            /// finished so the await goes on at once; here every await, even one whose condition
            /// already holds, hands its continuation to Engine.Waits.
            /// </summary>
            public bool IsCompleted => false;
            public void GetResult() { }
            public void OnCompleted(Action continuation) { Engine.Waits.Add(new System.Collections.Generic.KeyValuePair<Func<bool>, Action>(done, continuation)); }
            public void UnsafeOnCompleted(Action continuation) { OnCompleted(continuation); }
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        public static AsyncUniTaskVoidMethodBuilder Create() { return default; }
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine { stateMachine.MoveNext(); }
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() { }
        public void SetException(Exception exception) { Engine.Log(exception); }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            IAsyncStateMachine boxed = stateMachine;
            awaiter.OnCompleted(boxed.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            IAsyncStateMachine boxed = stateMachine;
            awaiter.UnsafeOnCompleted(boxed.MoveNext);
        }
    }
}
