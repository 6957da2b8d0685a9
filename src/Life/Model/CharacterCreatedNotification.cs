/*
 * Lists the characters CharacterProxy reports as created, together with the owner object the
 * caller passed in.
 */
using System.Collections.Generic;
using Common.Collection;
using Common.Mvc;

namespace Life.Model
{
  public sealed class CharacterCreatedNotification : CustomViewNotification<CharacterCreatedNotification>
  {
    public ICollection<CharacterItem> CharacterItems;
    public object Owner;
  }
}
