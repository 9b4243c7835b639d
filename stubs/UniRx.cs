// Stand-in for UniRx (reactive extensions for Unity): reactive properties, subjects, disposables, the Unity triggers
// and the operators that the scripts call, handed on to the System.Reactive package. EveryUpdate fires from a
// behaviour on a dispatcher object; Interval and Timer run on the game's clock, moved on each frame.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx.Triggers;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = default;
    }

    public class Subject<T> : IObserver<T>, IObservable<T>
    {
        readonly System.Reactive.Subjects.Subject<T> subject = new System.Reactive.Subjects.Subject<T>();
        public void OnNext(T value) => subject.OnNext(value);
        public void OnError(Exception error) => subject.OnError(error);
        public void OnCompleted() => subject.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => subject.Subscribe(observer);
    }

    /// <summary>
    /// Publishes Value when it changes; a subscriber gets the current value first.
    /// </summary>
    public class ReactiveProperty<T> : IObservable<T>
    {
        readonly System.Reactive.Subjects.BehaviorSubject<T> subject;

        public ReactiveProperty() : this(default) { }

        public ReactiveProperty(T initialValue) => subject = new System.Reactive.Subjects.BehaviorSubject<T>(initialValue);

        public T Value
        {
            get => subject.Value;
            set { if (!EqualityComparer<T>.Default.Equals(subject.Value, value)) subject.OnNext(value); }
        }

        public void SetValueAndForceNotify(T value) => subject.OnNext(value);

        public IDisposable Subscribe(IObserver<T> observer) => subject.Subscribe(observer);
    }

    [Serializable]
    public class FloatReactiveProperty : ReactiveProperty<float> { }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class Vector3ReactiveProperty : ReactiveProperty<Vector3> { }

    public interface IConnectableObservable<T> : IObservable<T>
    {
        IDisposable Connect();
    }

    class ConnectableObservable<T> : IConnectableObservable<T>
    {
        readonly System.Reactive.Subjects.IConnectableObservable<T> source;
        public ConnectableObservable(System.Reactive.Subjects.IConnectableObservable<T> source) => this.source = source;
        public IDisposable Connect() => source.Connect();
        public IDisposable Subscribe(IObserver<T> observer) => source.Subscribe(observer);
    }

    public class CompositeDisposable : IDisposable
    {
        readonly List<IDisposable> disposables = new List<IDisposable>();
        bool disposed;

        public void Add(IDisposable item)
        {
            if (disposed) item.Dispose();
            else disposables.Add(item);
        }

        /// <summary>Disposes everything held and stays usable.</summary>
        public void Clear()
        {
            var items = disposables.ToArray();
            disposables.Clear();
            foreach (var d in items) d.Dispose();
        }

        public void Dispose()
        {
            disposed = true;
            Clear();
        }
    }

    public class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;
        internal static readonly HistoricalScheduler clock = new HistoricalScheduler();
        readonly Subject<long> update = new Subject<long>();

        internal static IObservable<long> updates
        {
            get
            {
                if (!instance)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                }
                return instance.update;
            }
        }

        void Update()
        {
            // Here every subscriber gets the shared Time.frameCount. UniRx's EveryUpdate gives
            // each subscription its own count, starting at 0.
            update.OnNext(Time.frameCount);
            clock.AdvanceBy(TimeSpan.FromTicks((long)(Time.deltaTime * TimeSpan.TicksPerSecond)));
        }
    }

    public static class Observable
    {
        public static IObservable<long> EveryUpdate() => MainThreadDispatcher.updates;
        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, MainThreadDispatcher.clock);
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, MainThreadDispatcher.clock);

        public static IDisposable Subscribe<T>(this IObservable<T> source) => System.ObservableExtensions.Subscribe(source);
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => System.ObservableExtensions.Subscribe(source, onNext);

        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposes the subscription when the component's object is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable =>
            disposable.AddTo(ObservableTriggerExtensions.trigger<ObservableDestroyTrigger>(component).disposables);

        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) => Rx.ToObservable(source);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
        public static IObservable<T> Share<T>(this IObservable<T> source) => Rx.RefCount(Rx.Publish(source));
        public static IConnectableObservable<T> Replay<T>(this IObservable<T> source) => new ConnectableObservable<T>(Rx.Replay(source));
        public static IObservable<T> DefaultIfEmpty<T>(this IObservable<T> source, T defaultValue) => Rx.DefaultIfEmpty(source, defaultValue);
        public static IObservable<T> Concat<T>(this IObservable<T> first, IObservable<T> second) => Rx.Concat(first, second);
        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => Rx.StartWith(source, value);

        public static IObservable<TR> CombineLatest<TL, T, TR>(this IObservable<TL> left, IObservable<T> right, Func<TL, T, TR> selector) =>
            Rx.CombineLatest(left, right, selector);

        /// <summary>The current value, then each frame's value that differs from the last.</summary>
        public static IObservable<TP> ObserveEveryValueChanged<TS, TP>(this TS source, Func<TS, TP> propertySelector) where TS : class =>
            Rx.Defer(() => Rx.DistinctUntilChanged(Rx.StartWith(Rx.Select(EveryUpdate(), _ => propertySelector(source)), propertySelector(source))));

        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component component) =>
            Rx.TakeUntil(source, ObservableTriggerExtensions.trigger<ObservableEnableTrigger>(component).disable);

        public static IObservable<Unit> OnClickAsObservable(this Button button) => Rx.Create<Unit>(o =>
        {
            UnityAction click = () => o.OnNext(Unit.Default);
            button.onClick.AddListener(click);
            return () => button.onClick.RemoveListener(click);
        });
    }
}

namespace UniRx.Triggers
{
    public class ObservableEnableTrigger : MonoBehaviour
    {
        internal readonly Subject<Unit> enable = new Subject<Unit>(), disable = new Subject<Unit>();
        void OnEnable() => enable.OnNext(Unit.Default);
        void OnDisable() => disable.OnNext(Unit.Default);
    }

    public class ObservableDestroyTrigger : MonoBehaviour
    {
        internal readonly CompositeDisposable disposables = new CompositeDisposable();
        void OnDestroy() => disposables.Dispose();
    }

    /// <summary>
    /// One component answers both pointer down and pointer up here, so asking for either stream
    /// makes the object handle both events. UniRx adds separate down and up trigger components.
    /// </summary>
    public class ObservablePointerTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        internal readonly Subject<PointerEventData> down = new Subject<PointerEventData>(), up = new Subject<PointerEventData>();
        public void OnPointerDown(PointerEventData eventData) => down.OnNext(eventData);
        public void OnPointerUp(PointerEventData eventData) => up.OnNext(eventData);
    }

    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> OnEnableAsObservable(this Component component) => trigger<ObservableEnableTrigger>(component).enable;
        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component) => trigger<ObservablePointerTrigger>(component).down;
        public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component component) => trigger<ObservablePointerTrigger>(component).up;

        internal static T trigger<T>(Component component) where T : Component, new() =>
            component.GetComponent<T>() ?? component.gameObject.AddComponent<T>();
    }
}
