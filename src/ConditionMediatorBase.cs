    using CastleLife.View;
    using static LifeViewMonoBehaviour;
    using Common.Linq;
    using Life.Model;
    using Life.Model.Data;
    using Life.Unity.Model;
    using Life.Unity.Utility;
    using System;
    using UnityEngine;

    /// <summary>Based on registration of the user he will see the related object</summary>
    /// <remarks>
    ///     Profile _Condition               _Mediator                _Result
    ///     Guest   Registered             = Facebook                - Hidden
    ///     Guest   Registered             = PixtelSmsPayment        - Hidden
    ///     Guest   Registered             = Peldador               - Hidden
    /// </remarks>
    public abstract class ConditionMediatorBase : ConditionBase
    {
        #region Var

        /// <summary>Indicates which condition must be satisfied</summary>
        public ConditionType Condition;

        /// <summary>Indicates which mediator should be checked</summary>
        public MediatorType Mediator;

        #endregion Var

        #region Event/ Delegates

        /// <see cref="RefreshableBase.HandlePropertyChanged(object, EventArgs)"/>
        protected override void HandlePropertyChanged(object sender, EventArgs e)
        {
            // Facebook always counts as registered; None and any other value leave this false, so
            // a Registered condition hides and an Unregistered condition shows.
            bool mediatorRegistered = false;

            switch (this.Mediator)
            {
                case MediatorType.Facebook:
                    mediatorRegistered = true;
                    break;

                case MediatorType.PixtelSmsPayment:
                    // Payment mediators count only when their mediator type is found through the
                    // view-proxy chain at the moment the change event fires.
                    mediatorRegistered = ((RefreshableBase)this).a().Facade.View.HasMediator<PixtelSmsPaymentMediator>();
                    break;

                case MediatorType.Peldador:
                    mediatorRegistered = ((RefreshableBase)this).a().Facade.View.HasMediator<PeldadorMediator>();
                    break;
            }

            // Registered shows only when the mediator is present, and Unregistered shows only when
            // it is absent; every other combination hides the object.
            if ((ConditionType.Registered == this.Condition && mediatorRegistered != false) ||
                ConditionType.Unregistered == this.Condition && !mediatorRegistered)
            {
                this.TriggerOpen();
            }
            else
            {
                this.TriggerClose();
            }
        }

        #endregion Event/ Delegates

        #region Definition

        /// <summary>Defines the type of profile _Condition that should be checked</summary>
        [Serializable]
        public enum ConditionType
        {
            /// <summary>Guest has to be registered</summary>
            Registered,

            /// <summary>Guest has to unregistered</summary>
            Unregistered
        }

        /// <summary>Defines the different mediators</summary>
        [Serializable]
        public enum MediatorType
        {
            /// <summary>No special mediator</summary>
            None,

            /// <summary>Facebook</summary>
            Facebook,

            /// <summary>PixtelSmsPayment</summary>
            PixtelSmsPayment,

            /// <summary>Peldador</summary>
            Peldador
        }

        #endregion Definition
    }
