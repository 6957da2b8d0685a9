namespace Life.Model
{
    /// <summary>
    /// A static class holding identifiers for social networks.
    /// </summary>
    public static class SocialNetwork
    {
        /// <summary>
        /// A string holding the identifier on 'dummy' social networks.
        /// </summary>
        public static string Dummy = Locale.Get("PLY_SocialNetwork_Dummy_Key");

        /// <summary>
        /// A string holding the identifier for the 'Facebook' social network.
        /// </summary>
        public static string Facebook = Locale.Get("PLY_SocialNetwork_Facebook_Key");

        /// <summary>
        /// A string holding the identifier for the 'GooglePlus' social network.
        /// </summary>
        public static string GooglePlus = Locale.Get("PLY_SocialNetwork_GooglePlus_Key");

        /// <summary>
        /// A string holding the identifier for the 'IxdeRix' social network.
        /// </summary>
        public static string IxdeRix = Locale.Get("PLY_SocialNetwork_IxdeRix_Key");
    }
}
