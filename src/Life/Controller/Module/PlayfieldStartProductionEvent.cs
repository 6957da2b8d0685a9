namespace Life.Controller.Module
{
    /// <summary>
    /// Definiert ein Start Production Event, welches ein Behaviour Tree ausfuehren kann und vom Produktionsgebaeude realisiert wird.
    /// Informiert das Behaviour ueber den Start der Produktion.
    /// </summary>
    public sealed class PlayfieldStartProductionEvent
        : Model.IBehaviourTreeEvent
    {
        #region Eigenschaften

        /// <summary>
        /// Gibt die Produktionsgebaeude Referenz zurueck.
        /// </summary>
        public Model.HarvestBuildingItem HarvestBuildingItem { get; private set; }

        #endregion
        
        #region Konstruktoren

        /// <summary>
        /// Initialisiert eine neues Start Production Event.
        /// </summary>
        /// <param name="harvestbuildingItem">Das Produktionsgebaeude</param>
        internal PlayfieldStartProductionEvent( Model.HarvestBuildingItem harvestbuildingItem )
        {
            // The event must always carry a building, so a null reference is rejected here and is
            // never stored.
            Assertion.AssertNotNull( harvestbuildingItem, "harvestbuildingItem" );
            this.HarvestBuildingItem = harvestbuildingItem;
        }

        #endregion
    }
}
