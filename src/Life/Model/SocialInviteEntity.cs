namespace Life.Model
{
    /// <summary>
    /// Holds data for social network messages that can be exchanged
    /// between distinct apps thus an invitation dialog will be opened on
    /// social network singlecast level.
    /// </summary>
    public sealed class SocialInviteEntity
    {
        /// <summary>
        /// Creates a new social invitation entity.
        /// </summary>
        public SocialInviteEntity()
        {
        }
        
        /// <summary>
        /// Returns a human readable version of this object.
        /// </summary>
        /// <returns>
        /// A string.
        /// </returns>
        public override string ToString()
        {
            // Fields are formatted in the order Title, Message, Payload; a null field is formatted
            // as empty text.
            return string.Format(Locale.Get("PLY_SocialInviteBody"), this.Title, this.Message, this.Payload);
        }

        /// <summary>
        /// A string representing caption text to be displayed on the social invitation dialog.
        /// </summary>
        public string Title;

        /// <summary>
        /// A string representing invitation message to be displayed on the social
        /// invitation dialog.
        /// </summary>
        public string Message;

        /// <summary>
        /// A string representing optional payload that will be encapsulated
        /// within the notification that is being displayed on the receiving device.
        /// </summary>
        public string Payload;
    }
}
