/*
 * Target playfield, tile position and rotation for a placement; PlaceOfferAction copies every
 * field into its request.
 */
using Life.Model;

namespace Life.Unity.Model
{
    public class TileObjectPlaceEvent : IBehaviourTreeEvent
    {
        public PlayfieldItem PlayfieldItem;
        
        public int PositionTileX;
        
        public int PositionTileZ;

        public byte Rotation;
    }
}
