namespace Life.Model
{
    /// <summary>
    /// Holds data for social network messages that can be exchanged 
    /// on a multicast case including pictures and route links.
    /// </summary>
    public sealed class SocialPublishEntity
    {
        /// <summary>
        /// Creates a new social publish entity.
        /// </summary>
        public SocialPublishEntity()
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
            // Only LinkName, Caption and Message are formatted, in that order; Link, LinkToImage
            // and Icon are left out.
            return string.Format(Locale.Get("PLY_SocialPublishBody"), this.LinkName, this.Caption, this.Message);
        }
        
        /// <summary>
        /// A string representing the text content within the message box to be posted. 
        /// </summary>
        public string Message;

        /// <summary>
        /// A string representing the landing destination when the link content is being tapped by
        /// a receiver. 
        /// </summary>
        public string Link;

        /// <summary>
        /// A string representing the headline of the message box to be posted.
        /// </summary>
        public string LinkName;

        /// <summary>
        /// A string representing an image URL to be embedded within the message box to
        /// be posted. 
        /// </summary>
        public string LinkToImage;

        /// <summary>
        /// A string representing the text content below the headline of the message box
        /// to be posted.
        /// </summary>
        public string Caption;

        /// <summary>
        /// A string representing the image content next to the message box to be posted.
        /// </summary>
        public string Icon;
    }
}
