using Common.Mvc;
using Life.Model;

namespace Life.Controller
{
    /// <summary>
    /// Die PlayfieldChangeFocusListNotification wird an das PlayfieldModule geschickt.
    /// Aendert die Focus Liste entsprechend des ChangeMode im Playfield.
    /// </summary>
    public sealed class PlayfieldChangeFocusListNotification
        : CustomControllerNotification<PlayfieldChangeFocusListNotification>
    {
        #region ChangeMode

        /// <summary>
        /// Aufzaehlung Change Mode. Kann Set, Add, Remove oder Clear sein.
        /// </summary>
        public enum ChangeMode
        {
            /// <summary>
            /// Setze die Focus Liste auf den angegebenen Wert.
            /// </summary>
            Set = 0,
            /// <summary>
            /// Fuege die angegebenen Root Items der Focus Liste hinzu.
            /// </summary>
            Add = 1,
            /// <summary>
            /// Entferne die angegeben Root Items aus der Focus Liste.
            /// </summary>
            Remove = 2,
            /// <summary>
            /// Entferne alle Root Items aus der Focus Liste.
            /// </summary>
            Clear = 3,
        }

        #endregion

        #region Felder

        /// <summary>
        /// Der ChangeMode.
        /// Wird an das entsprechende Command weitergeleitet.
        /// </summary>
        public ChangeMode Change;
        /// <summary>
        /// Die RootItems.
        /// Wird an das entsprechende Command weitergeleitet.
        /// </summary>
        public RootItem[] Items;
        
        #endregion
    }
}
