/*
 * Event carrying the definition of the selected playfield zone.
 */
using Common.Mvc;
using Life.Model;

namespace Life.Unity.Model
{
    public class PlayfieldZoneSelectedEvent : IBehaviourTreeEvent
    {
        public PlayfieldZoneDefinition PlayfieldZoneDefinition;
    }    
}
