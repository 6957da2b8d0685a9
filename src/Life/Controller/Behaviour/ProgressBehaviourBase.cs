using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Life.Model;
using Common.Mvc;
using Common.Tree;
using Common.Tree.Base;
using Common.Utility;

namespace Life.Controller.Behaviour
{
    //
    // Create reusable methods that adjusts progress behaviour progresses to a life game service.
    public abstract class ProgressBehaviourBase : IBehaviourContainer
    {
        //
        // Behaviour tree.
        protected Composite<ProgressBehaviourContext> composite;

        //
        // Get the root node of the behaviour sequence.
        // The root node is a PrioritySelector that supports any combination
        // of conditions, constructors, decorators.
        public abstract Composite<ProgressBehaviourContext> A();

        //
        // Initialize the progress behaviour.
        protected ProgressBehaviourBase()
        {
        }

        //
        // Setup a behaviour context for the current container then execute the container composite.
        public void ExecuteBehaviourTree(IMvcHandler controller, IBehaviourActor actor, IBehaviourTreeEvent evnt = null)
        {
            // The context is rebuilt on every call, so actor, event and handler always reflect
            // this tick; only the tree itself is kept between calls.
            ProgressBehaviourContext context = new ProgressBehaviourContext()
            {
                BehaviourActor = actor as ProgressBehaviourActor,
                BehaviourTreeEvent = evnt,
                MvcHandler = controller,
                BehaviourContainer = this,
            };

            // The tree is built lazily once and then reused for every later tick of this
            // container, so A() runs at most once per instance.
            if (null == composite)
            {
                composite = A();
            }

            // Runs the tree synchronously; asynchronous actions resume it later by posting a fresh
            // fire-event notification rather than by returning a status here.
            composite.Tick(context);
        }

        //
        // @Condition - whether the current event is an ApplyEvent.
        protected sealed class IsApplyEventCondition : Condition<ProgressBehaviourContext>
        {
            public IsApplyEventCondition(Composite<ProgressBehaviourContext> child = null)
                : base(Evaluate, child)
            {
            }

            /// <summary>
            /// Matches only when an event is present and is an ApplyEvent; a null event never
            /// matches.
            /// </summary>
            private static bool Evaluate(ProgressBehaviourContext context)
            {
                // Any tick without an event, such as a re-tick, falls through to later branches.
                return context.IsEvent<ApplyEvent>();
            }
        }

        //
        // @Condition - whether the current event is an InitializeEvent.
        protected sealed class IsInitializeEventCondition : Condition<ProgressBehaviourContext>
        {
            public IsInitializeEventCondition(Composite<ProgressBehaviourContext> child)
                : base(Evaluate, child)
            {
            }

            private static bool Evaluate(ProgressBehaviourContext context)
            {
                return context.IsEvent<InitializeEvent>();
            }
        }

        //
        // @Condition - whether the current event is a CancelEvent.
        protected sealed class IsCancelEventCondition : Condition<ProgressBehaviourContext>
        {
            public IsCancelEventCondition(Composite<ProgressBehaviourContext> child = null)
                : base(Evaluate, child)
            {
            }

            private static bool Evaluate(ProgressBehaviourContext context)
            {
                return context.IsEvent<CancelEvent>();
            }
        }

        //
        // @Condition - whether the current event is a RemoveEvent.
        protected sealed class IsRemoveEventCondition : Condition<ProgressBehaviourContext>
        {
            public IsRemoveEventCondition(Composite<ProgressBehaviourContext> child)
                : base(Evaluate, child)
            {
            }

            private static bool Evaluate(ProgressBehaviourContext context)
            {
                return context.IsEvent<RemoveEvent>();
            }
        }

        //
        // @Condition - whether the current event is a LogoutEvent.
        protected sealed class IsLogoutEventCondition : Condition<ProgressBehaviourContext>
        {
            public IsLogoutEventCondition(Composite<ProgressBehaviourContext> child)
                : base(Evaluate, child)
            {
            }

            private static bool Evaluate(ProgressBehaviourContext context)
            {
                return context.IsEvent<LogoutEvent>();
            }
        }

        //
        // @Condition - whether the behaviour is loadable.
        protected sealed class CanLoadCondition : Condition<ProgressBehaviourContext>
        {
            public CanLoadCondition(Composite<ProgressBehaviourContext> child)
                : base(Evaluate, child)
            {
            }

            private static bool Evaluate(ProgressBehaviourContext context)
            {
                // Reads the load flag that SetCanLoadDecoratorContinue writes on the actor.
                return context.BehaviourActor.IsUseCloudStorage;
            }
        }

        //
        // @Condition - compare whether the expectation of the behaviour matches the result
        protected sealed class ConnectCloudCondition : Condition<ProgressBehaviourContext>
        {
            public ConnectCloudCondition(bool? expected, Composite<ProgressBehaviourContext> child = null)
                : base(new Comparator { expected = expected }.Compare, child)
            {
            }

            //
            // Compare the behaviour actor to a nullable boolean.
            private sealed class Comparator
            {
                // Expected value
                public bool? expected;

                internal bool Compare(ProgressBehaviourContext context)
                {
                    // The actor's cloud-connect state is tri-state; null is a distinct value, not
                    // false.
                    bool? actual = context.BehaviourActor.IsEnableCloudStorage;

                    // Both value and HasValue must agree, so null only equals null: expected false
                    // against actual null gives false == false but HasValue false != true, so no
                    // match.
                    return expected.GetValueOrDefault() == actual.GetValueOrDefault()
                        && expected.HasValue == actual.HasValue;
                }
            }
        }

        //
        // @Choice - whether the login attempts of the user has values.
        protected sealed class HasUserLoginAttemptsChoice : Choice<ProgressBehaviourContext>
        {
            public HasUserLoginAttemptsChoice(Composite<ProgressBehaviourContext> match, Composite<ProgressBehaviourContext> mismatch)
                : base(Evaluate, match, mismatch)
            {
            }

            private static bool Evaluate(ProgressBehaviourContext context)
            {
                // A count of zero or less counts as no attempts made.
                return context.BehaviourActor.ClaudSaveAttemptCount > 0;
            }
        }

        //
        // @Choice - whether the login attempts of the system has values.
        protected sealed class HasSilentLoginAttemptsChoice : Choice<ProgressBehaviourContext>
        {
            public HasSilentLoginAttemptsChoice(Composite<ProgressBehaviourContext> match, Composite<ProgressBehaviourContext> mismatch)
                : base(Evaluate, match, mismatch)
            {
            }

            private static bool Evaluate(ProgressBehaviourContext context)
            {
                // Same rule as the user count, kept as a separate counter for silent logins.
                return context.BehaviourActor.CloudLoadAttemptCount > 0;
            }
        }

        //
        // @Choice - whether the user is logged in to a service.
        protected sealed class IsLoggedInChoice : Choice<ProgressBehaviourContext>
        {
            public IsLoggedInChoice(Composite<ProgressBehaviourContext> match, Composite<ProgressBehaviourContext> mismatch)
                : base(Evaluate, match, mismatch)
            {
            }

            private static bool Evaluate(ProgressBehaviourContext context)
            {
                return context.BehaviourActor.IsAvailableLocalOwner;
            }
        }

        //
        // @Choice - whether the behaviour actor has an expected identifier.
        protected sealed class HasExpectedIdentifierChoice : Choice<ProgressBehaviourContext>
        {
            public HasExpectedIdentifierChoice(Composite<ProgressBehaviourContext> match, Composite<ProgressBehaviourContext> mismatch)
                : base(Evaluate, match, mismatch)
            {
            }

            private static bool Evaluate(ProgressBehaviourContext context)
            {
                return context.BehaviourActor.IsValidPublicOwner();
            }
        }

        //
        // @Action - set the behaviour actor value to connect to a cloud.
        protected sealed class SetConnectCloudDecoratorContinue : DecoratorContinue<ProgressBehaviourContext>
        {
            public SetConnectCloudDecoratorContinue(bool? value)
                : base(new TreeAction<ProgressBehaviourContext>(new Setter { value = value }.Set))
            {
            }

            //
            // Set the state and update the progress proxy with the value.
            private sealed class Setter
            {
                // Login value
                public bool? value;

                internal void Set(ProgressBehaviourContext context)
                {
                    // Sets the actor first, then mirrors the value into the progress proxy when
                    // one is registered, so both hold the same tri-state value.
                    context.BehaviourActor.IsEnableCloudStorage = value;

                    ProgressProxy progress = context.MvcHandler.ModelHandler.GetProxy<ProgressProxy>();

                    // The proxy lookup can return null; then only the actor is updated.
                    if (null != progress)
                    {
                        progress.A(value);
                    }
                }
            }
        }

        //
        // @Action - increment the login attempts of the system then continue.
        protected sealed class IncreaseSilentLoginAttemptsDecoratorContinue : DecoratorContinue<ProgressBehaviourContext>
        {
            public IncreaseSilentLoginAttemptsDecoratorContinue()
                : base(new TreeAction<ProgressBehaviourContext>(Execute))
            {
            }

            private static void Execute(ProgressBehaviourContext context)
            {
                ProgressBehaviourActor actor = context.BehaviourActor;
                // Read-then-write increment: one silent attempt per tick, e.g. 2 becomes 3.
                actor.CloudLoadAttemptCount = actor.CloudLoadAttemptCount + 1;
            }
        }

        //
        // @Action - increment the login attempts of the user then continue.
        protected sealed class IncreaseUserLoginAttemptsDecoratorContinue : DecoratorContinue<ProgressBehaviourContext>
        {
            public IncreaseUserLoginAttemptsDecoratorContinue()
                : base(new TreeAction<ProgressBehaviourContext>(Execute))
            {
            }

            private static void Execute(ProgressBehaviourContext context)
            {
                ProgressBehaviourActor actor = context.BehaviourActor;
                // Increments the user counter only; the silent counter is left as it is.
                actor.ClaudSaveAttemptCount = actor.ClaudSaveAttemptCount + 1;
            }
        }

        //
        // @Action - reset the login attempts of the user then continue.
        protected sealed class ResetUserLoginAttemptsDecoratorContinue : DecoratorContinue<ProgressBehaviourContext>
        {
            public ResetUserLoginAttemptsDecoratorContinue()
                : base(new TreeAction<ProgressBehaviourContext>(Execute))
            {
            }

            private static void Execute(ProgressBehaviourContext context)
            {
                // Only the user counter is cleared; silent attempts keep their count.
                context.BehaviourActor.ClaudSaveAttemptCount = 0;
            }
        }

        //
        // @Action - set load value then continue.
        protected sealed class SetCanLoadDecoratorContinue : DecoratorContinue<ProgressBehaviourContext>
        {
            public SetCanLoadDecoratorContinue(bool value)
                : base(new TreeAction<ProgressBehaviourContext>(new Setter { value = value }.Set))
            {
            }

            //
            // Execute an state setter.
            private sealed class Setter
            {
                // Value to set
                public bool value;

                internal void Set(ProgressBehaviourContext condition)
                {
                    // Stores a plain bool, unlike the nullable cloud-connect value.
                    condition.BehaviourActor.IsUseCloudStorage = value;
                }
            }
        }

        //
        // @Action - login to the progress behaviour actor.
        protected sealed class LoginAction : TreeAction<ProgressBehaviourContext>
        {
            public LoginAction(bool silent)
                : base(new Invoker { silent = silent }.Invoke)
            {
            }

            //
            // Login to the progress behaviour actor.
            private sealed class Invoker
            {
                // Silent login
                public bool silent;

                internal void Invoke(ProgressBehaviourContext context)
                {
                    // Login completes asynchronously; the callback posts a fire-event notification
                    // carrying the result event so the tree ticks again with it.
                    context.BehaviourActor.FindCloudData(silent,

                        delegate(IBehaviourTreeEvent evnt)
                        {
                            // Next behaviour tick
                            context.MvcHandler.GetController().SendNotification(new BehaviourFireEventUnregisteredNotification()
                            {
                                BehaviourActor = context.BehaviourActor,
                                BehaviourContainer = context.BehaviourContainer,
                                BehaviourTreeEvent = evnt
                            });
                        });
                }
            }
        }

        //
        // @Action - logout from the progress behaviour actor.
        protected sealed class LogoutAction : TreeAction<ProgressBehaviourContext>
        {
            public LogoutAction()
                : base(Execute)
            {
            }

            private static void Execute(ProgressBehaviourContext context)
            {
                // Only logs out the actor; expected identifier and local progress are handled by
                // separate nodes in the calling sequence.
                context.BehaviourActor.ClearCloudData();
            }
        }

        //
        // @Action - clears the expected identifier cloudID or set the current cloudID as the expected identifier.
        protected sealed class ReplaceExpectedIdentifierAction : DecoratorContinue<ProgressBehaviourContext>
        {
            public ReplaceExpectedIdentifierAction(bool reset)
                : base(new TreeAction<ProgressBehaviourContext>(new Replacer { reset = reset }.Replace))
            {
            }

            //
            // Replaces the cloud ID of the expections.
            private sealed class Replacer
            {
                // Whether to reset the cloudID or set the current cloudID as the expected identifier
                public bool reset;

                internal void Replace(ProgressBehaviourContext context)
                {
                    // When reset is true the expected identifier is cleared, otherwise the current
                    // one is stored as expected.
                    if (reset)
                    {
                        context.BehaviourActor.ClearCloudPublicOwner();
                    }
                    else
                    {
                        context.BehaviourActor.ForceOverwriteOnCloud();
                    }
                }
            }
        }

        //
        // @Action - Ticks the current state of the progress behaviour to the next state.
        protected sealed class ReTickAction : TreeAction<ProgressBehaviourContext>
        {
            public ReTickAction()
                : base(Execute)
            {
            }

            private static void Execute(ProgressBehaviourContext context)
            {
                // Posts a notification with no event, so the next tick matches none of the event
                // conditions and takes the event-free branches.
                context.MvcHandler.GetController().SendNotification(new BehaviourFireEventUnregisteredNotification()
                {
                    BehaviourActor = context.BehaviourActor,
                    BehaviourContainer = context.BehaviourContainer
                });
            }
        }

        //
        // @Choice - whether a list of progresses are available.
        protected sealed class IsProgressListAvailableChoice : Choice<ProgressBehaviourContext>
        {
            public IsProgressListAvailableChoice(Composite<ProgressBehaviourContext> match, Composite<ProgressBehaviourContext> mismatch)
                : base(Evaluate, match, mismatch)
            {
            }

            private static bool Evaluate(ProgressBehaviourContext context)
            {
                ProgressProxy proxy = context.MvcHandler.ModelHandler.GetProxy<ProgressProxy>();

                // The proxy is not null-checked here, unlike in the setter and prompt actions.
                return proxy.c().IsInitialized;
            }
        }

        //
        // @Choice - whether there are multiple user identifiers.
        protected sealed class HasMultipleOwnersChoice : Choice<ProgressBehaviourContext>
        {
            public HasMultipleOwnersChoice(Composite<ProgressBehaviourContext> match, Composite<ProgressBehaviourContext> mismatch)
                : base(Evaluate, match, mismatch)
            {
            }

            private static bool Evaluate(ProgressBehaviourContext context)
            {
                ProgressProxy proxy = context.MvcHandler.ModelHandler.GetProxy<ProgressProxy>();

                return proxy.c().HasConflictingOwnership();
            }
        }

        //
        // @Action - filter the progresses.
        protected sealed class FilterProgressesAction : TreeAction<ProgressBehaviourContext>
        {
            public FilterProgressesAction(ProgressSource source)
                : base(new Filter { source = source }.Apply)
            {
            }

            //
            // Filter progresses to a specified value.
            private sealed class Filter
            {
                // Source to filter
                public ProgressSource source;

                internal void Apply(ProgressBehaviourContext context)
                {
                    // Filters the manager's list in place to the given source; later nodes read
                    // the filtered result.
                    context.MvcHandler.ModelHandler.GetProxy<ProgressProxy>().c().Reload(source);
                }
            }
        }

        //
        // @Action - Adopt the local identifier.
        protected sealed class ProgressAdoptAction : TreeAction<ProgressBehaviourContext>
        {
            public ProgressAdoptAction()
                : base(Execute)
            {
            }

            private static void Execute(ProgressBehaviourContext context)
            {
                context.MvcHandler.GetController().SendNotification(new ProgressAdoptNotification()
                {
                    Callback = delegate(bool result, Exception exception)
                    {
                        // The callback runs whether or not adoption succeeded; the exception,
                        // possibly null, is stored on the actor for later nodes to inspect.
                        context.BehaviourActor.IsAvailableCloudStorage = true;
                        context.BehaviourActor.Exception = exception;
                    }
                });
            }
        }

        //
        // @Action - Save the local progress.
        protected sealed class ProgressSaveAction : TreeAction<ProgressBehaviourContext>
        {
            public ProgressSaveAction()
                : base(Execute)
            {
            }

            private static void Execute(ProgressBehaviourContext context)
            {
                context.MvcHandler.GetController().SendNotification(new ProgressSaveNotification());
            }
        }

        //
        // @Action - Reset the local progress.
        protected sealed class ProgressResetAction : TreeAction<ProgressBehaviourContext>
        {
            public ProgressResetAction(ProgressSource source)
                : base(new Destroyer { source = source }.Destroy)
            {
            }

            //
            // Reset the current progress source.
            private sealed class Destroyer
            {
                // Source to destroy.
                public ProgressSource source;

                internal void Destroy(ProgressBehaviourContext context)
                {
                    // Shutdown is posted before reset and with ForceSave false, so the current
                    // progress is not written out before it is reset.
                    context.MvcHandler.GetController().SendNotification(new ProgressShutdownNotification()
                    {
                        ForceSave = false
                    });

                    context.MvcHandler.GetController().SendNotification(new ProgressResetNotification()
                    {
                        Source = source
                    });
                }
            }
        }

        //
        // @Action - Fetches a list of progresses.
        protected sealed class ProgressCreateListAction : TreeAction<ProgressBehaviourContext>
        {
            public ProgressCreateListAction()
                : base(Execute)
            {
            }

            private static void Execute(ProgressBehaviourContext context)
            {
                // The fetch result flag is ignored; the tree is re-ticked either way and later
                // nodes decide from the fetched list.
                context.MvcHandler.GetController().SendNotification(new ProgressFetchNotification()
                {
                    Callback = delegate(bool result)
                    {
                        context.MvcHandler.GetController().SendNotification(new BehaviourFireEventUnregisteredNotification()
                        {
                            BehaviourActor = context.BehaviourActor,
                            BehaviourContainer = context.BehaviourContainer
                        });
                    }
                });
            }
        }

        //
        // @Action - Fetch a progress from the cloud and tests whether a progress is available.
        protected sealed class ProgressFetchCompareAction : TreeAction<ProgressBehaviourContext>
        {
            public ProgressFetchCompareAction()
                : base(Execute)
            {
            }

            private static void Execute(ProgressBehaviourContext context)
            {
                context.MvcHandler.GetController().SendNotification(new ProgressFetchCompareNotification()
                {
                    Callback = delegate(bool result, ProgressMeta meta)
                    {
                        // The availability flag is set before the meta itself; a null meta means
                        // no cloud progress exists.
                        context.BehaviourActor.IsAvailableCloudStorage = null != meta;
                        context.BehaviourActor.CloudResult = meta;

                        // Re-ticks only after both values are stored, so the next tick sees a
                        // consistent comparison result.
                        context.MvcHandler.GetController().SendNotification(new BehaviourFireEventUnregisteredNotification()
                        {
                            BehaviourActor = context.BehaviourActor,
                            BehaviourContainer = context.BehaviourContainer
                        });
                    },

                    Source = ProgressSource.Cloud
                });
            }
        }

        //
        // @Action - Set the progress lists filtered by source.
        protected sealed class SetCurrentProgressesAction : TreeAction<ProgressBehaviourContext>
        {
            public SetCurrentProgressesAction()
                : base(Execute)
            {
            }

            private static void Execute(ProgressBehaviourContext context)
            {
                ProgressManager manager = context.MvcHandler.ModelHandler.GetProxy<ProgressProxy>().c();

                // Cloud and local lists are both taken from the same manager in one step.
                context.BehaviourActor.CloudResult = manager.GetMeta(ProgressSource.Cloud);
                context.BehaviourActor.LoadResult = manager.GetMeta(ProgressSource.Local);
            }
        }

        //
        // @Action - prompts for an specified game event.
        protected sealed class PromptAction : TreeAction<ProgressBehaviourContext>
        {
            public PromptAction(ProgressPrompt prompt)
                : base(new Invoker { prompt = prompt }.Invoke)
            {
            }

            //
            // Prompts for an specified event.
            private sealed class Invoker
            {
                // Prompt to invoke
                public ProgressPrompt prompt;

                internal void Invoke(ProgressBehaviourContext context)
                {
                    ProgressProxy proxy = context.MvcHandler.ModelHandler.GetProxy<ProgressProxy>();

                    // With no proxy, no prompt is shown and no follow-up tick is posted, so the
                    // tree waits until another event arrives.
                    if (null != proxy)
                    {
                        // The prompt's answer comes back as an event through the callback, which
                        // re-ticks the tree with it.
                        proxy.A(prompt,

                            delegate(IBehaviourTreeEvent evnt)
                            {
                                // Next behaviour tick
                                context.MvcHandler.GetController().SendNotification(new BehaviourFireEventUnregisteredNotification()
                                {
                                    BehaviourActor = context.BehaviourActor,
                                    BehaviourContainer = context.BehaviourContainer,
                                    BehaviourTreeEvent = evnt
                                });
                            }
                        , context.BehaviourActor.LoadResult, context.BehaviourActor.CloudResult);
                    }
                }
            }
        }
    }

    // Context that adds coding safety when utilizing the Progress behaviour actor.
    // The behaviour context contains the actor, target container, and event information.
    // All methods inside of the Progress behaviour modifies the progress actor by projecting its changes to the service bag.
    public class ProgressBehaviourContext : IBehaviourContext
    {
        // Actor being modified
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ProgressBehaviourActor behaviourActor;

        // Controller that manages the actor
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IMvcHandler mvcHandler;

        // Container of the executed behaviour
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IBehaviourContainer behaviourContainer;

        // Game event provoking the event tick
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IBehaviourTreeEvent behaviourTreeEvent;

        //
        // Create the behaviour context.
        public ProgressBehaviourContext()
        {
        }

        //
        // Behaviour actor being modified.
        internal ProgressBehaviourActor BehaviourActor
        {
            get
            {
                return behaviourActor;
            }
            set
            {
                behaviourActor = value;
            }
        }

        //
        // System MVC Manager.
        internal IMvcHandler MvcHandler
        {
            get
            {
                return mvcHandler;
            }
            set
            {
                mvcHandler = value;
            }
        }

        //
        // Behaviour container being executed.
        internal IBehaviourContainer BehaviourContainer
        {
            get
            {
                return behaviourContainer;
            }
            set
            {
                behaviourContainer = value;
            }
        }

        //
        // Game event that created the behaviour tick.
        internal IBehaviourTreeEvent BehaviourTreeEvent
        {
            get
            {
                return behaviourTreeEvent;
            }
            set
            {
                behaviourTreeEvent = value;
            }
        }

        //
        // Context id: the progress actor is the game's only one and carries no id, so it is 0.
        public long Id
        {
            get
            {
                return 0L;
            }
        }

        //
        // Current tick.
        public long A()
        {
            return DateTime.UtcNow.Ticks;
        }

        //
        // Whether the current event of the behaviour context matches the specified event type.
        internal bool IsEvent<TEvent>() where TEvent : IBehaviourTreeEvent
        {
            // Null event never matches any type.
            if (null == BehaviourTreeEvent)
            {
                return false;
            }

            return ObjectHelper.IsOf<TEvent>(BehaviourTreeEvent);
        }
    }
}
