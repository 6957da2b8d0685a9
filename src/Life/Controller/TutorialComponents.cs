/*
 * Declares a serializable exception for the remote module, two social notifications that carry a
 * network name and, for invites, an invite entity, and a command that turns an invite-dialogue
 * notification into an OpenInviteDialogueJob queued on the social module.
 */
using System;
using System.Runtime.Serialization;
using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller
{
    public sealed class RemoteModuleException : Exception
    {
        public RemoteModuleException(string message) : base(message)
        {
        }

        public RemoteModuleException(string message, Exception e) : base(message, e)
        {
        }

        /// <summary>
        /// Private constructor used only by serialization to rebuild the exception.
        /// </summary>
        private RemoteModuleException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    public sealed class SocialOpenInviteDialogueNotification : CustomControllerNotification<SocialOpenInviteDialogueNotification>
    {
        public SocialInviteEntity InviteEntity;
        public string Network;
    }

    public sealed class SocialLoginNotification : CustomControllerNotification<SocialLoginNotification>
    {
        public string Network;
    }
}

namespace Life.Controller.Commands
{
    internal sealed class SocialInviteCommand : SimpleCommand
    {
        private readonly SocialModule module;

        public SocialInviteCommand(SocialModule socialModule)
        {
            module = socialModule;
        }

        public override void Execute(IControllerNotification notification)
        {
            try
            {
                // Notifications with any other id are ignored; a failed cast leaves notification2
                // null, and the exception from using it is wrapped below like any other.
                Common.Mvc.INotification notification2 = notification as Common.Mvc.INotification;
                if (notification2.GetID() == CustomNotificationBase<SocialOpenInviteDialogueNotification>.ID)
                {
                    SocialOpenInviteDialogueNotification inviteDialogueNotification = notification as SocialOpenInviteDialogueNotification;
                    OpenInviteDialogueJob inviteJob = new OpenInviteDialogueJob();
                    inviteJob.A(inviteDialogueNotification.Network);
                    inviteJob.Notification = inviteDialogueNotification;
                    module.CreateJob(inviteJob);
                }
            }
            catch (Exception exception)
            {
                // The original exception is kept as the inner exception and its message is
                // appended to the prefix.
                throw new SocialModuleException(za.bhw.Wr() + exception.Message, exception);
            }
        }

        internal class OpenInviteDialogueJob : ISocialJob
        {
            private string network;

            public SocialOpenInviteDialogueNotification Notification;

            /// <summary>
            /// Property and the A pair read and write the same backing field.
            /// </summary>
            public string Network { get { return A(); } set { A(value); } }

            public string A()
            {
                return network;
            }

            public void A(string network)
            {
                this.network = network;
            }

            public void OnBegin(SocialModule module, ISocialNetworkImplementor implementor)
            {
                // The module's FinishProgress is passed as the completion callback, so the
                // implementor's result ends the job's progress.
                implementor.Invite(new Action<SocialResult>(module.FinishProgress), Notification.InviteEntity);
            }

            public void OnCancel(SocialModule module)
            {
                // Cancelling finishes progress with the Cancel result without calling the
                // implementor.
                module.FinishProgress(SocialResult.Cancel);
            }

            public bool ShouldProgressEnqueue(ISocialNetworkImplementor implementor)
            {
                // The job is enqueued regardless of the implementor.
                return true;
            }
        }
    }
}
