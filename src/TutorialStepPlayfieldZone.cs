/*
 * Works on a fixed set of four zones keyed by uint, each paired with a Vector3F, using the tile
 * object fetched with id 5185. A() calls the four-argument base A once per zone with true, that
 * object, a key string made of za.bhw.im() plus the zone id, and the zone's vector. It then passes
 * each zone id, the extra id 3444, and four shop and prompt UI sections to TutorialConditionBase.
 * a() calls TutorialConditionBase.a() and repeats the same base calls with false, with the stored
 * object and the same key strings, so each call matches one made in A().
 */
using System.Collections.Generic ;

using Common.Math ;

using Life.Model ;

namespace CastleLife . View . Tutorial
{
    internal class TutorialStepPlayfieldZone : TutorialStepBase
    {
        /// <summary>
        /// Stored in A() so that a() passes the same object; a() depends on A() having run first.
        /// </summary>
        private Life.Model.TileObjectItem sourceHighlightItem ;

        /// <summary>
        /// The keys serve both as suffixes of the key strings and as TutorialConditionBase ids; all
        /// four vectors have a zero middle component.
        /// </summary>
        private readonly Dictionary < uint , Vector3F > availablePlayfieldZones = new Dictionary < uint , Vector3F >
                                                                                  {
                                                                                          { 3415 , new Vector3F ( 14.0f , 0.0f , 6.0f ) } ,
                                                                                          { 3416 , new Vector3F ( 14.0f , 0.0f , -4.0f ) } ,
                                                                                          { 3411 , new Vector3F ( 4.0f , 0.0f , -14.0f ) } ,
                                                                                          { 3405 , new Vector3F ( -6.0f , 0.0f , -14.0f ) }
                                                                                  } ;

        internal TutorialStepPlayfieldZone ( TutorialMediator mediator )
            : base ( mediator )
        {
        }

        internal override void A ( )
        {
            sourceHighlightItem = gameItemCollectionProxy.G ( ).C ( 5185 ) ;
            foreach ( var pair in availablePlayfieldZones )
            {
                // String plus uint concatenation: for key 3415 the string is the returned prefix
                // followed by "3415".
                A ( true , sourceHighlightItem , za.bhw.im ( ) + pair.Key , pair.Value ) ;
                ApplicationViewMonoBehaviour.TutorialConditionBase.a ( ( uint ) pair.Key ) ;
            }

            ApplicationViewMonoBehaviour.TutorialConditionBase.a ( 3444u ) ;
            ApplicationViewMonoBehaviour.TutorialConditionBase.A ( new ApplicationViewMonoBehaviour.TutorialConditionBase.UISection [ ]
                                                                       {
                                                                               ApplicationViewMonoBehaviour
                                                                                       .TutorialConditionBase
                                                                                       .UISection.PromptCertificateDeficiencyButton ,
                                                                               ApplicationViewMonoBehaviour
                                                                                       .TutorialConditionBase
                                                                                       .UISection.PromptOfferBuyButton ,
                                                                               ApplicationViewMonoBehaviour
                                                                                       .TutorialConditionBase
                                                                                       .UISection.ShopPopupOffer ,
                                                                               ApplicationViewMonoBehaviour
                                                                                       .TutorialConditionBase
                                                                                       .UISection.ShopPopupBuyButton
                                                                       } ) ;
        }

        internal override void a ( )
        {
            // The per-zone id calls from A() are not repeated; the single parameterless call comes
            // first, then the base calls with false.
            ApplicationViewMonoBehaviour.TutorialConditionBase.a ( ) ;
            foreach ( var pair in availablePlayfieldZones )
            {
                A ( false , sourceHighlightItem , za.bhw.im ( ) + pair.Key , pair.Value ) ;
            }
        }
    }
}
