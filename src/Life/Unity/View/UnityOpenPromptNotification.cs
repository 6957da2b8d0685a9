/*
 * Carries a prompt view component with the object that asked for it and any extra arguments, so a
 * prompt mediator can open the prompt and keep track of it.
 */
using Common.Mvc;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;

namespace Life.Unity.View
{
	public class UnityOpenPromptNotification : CustomViewNotification<UnityOpenPromptNotification>
	{
        public UnityPromptViewComponentBase PopUp
        {
            get;
            private set;
        }

        public object Owner
        {
            get;
            private set;
        }

        public object[] Arguments
        {
            get;
            private set;
        }

		public UnityOpenPromptNotification(UnityPromptViewComponentBase popUp, object owner, params object[] arguments)
		{
			PopUp = popUp;
			Owner = owner;
			// When no extra arguments are passed, params makes this an empty array rather than
			// null.
			Arguments = arguments;
		}
	}
}
