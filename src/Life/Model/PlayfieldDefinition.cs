/*
 * Definition for playfield items that registers itself with a definition manager and turns SVG
 * path elements into points in the XZ plane.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Math = Common.Math;
using Utility = Common.Utility;

namespace Life.Model
{
[ProtoContract]
public sealed class PlayfieldDefinition : RepositoryDefinition
{
	internal PlayfieldDefinition( ) { }

	/// <summary>
	/// MoveTo adds an absolute point; Horizontal and Vertical add the element's X and Y to the last
	/// point, or to zero when the list is empty; Closepath and other types add nothing. For
	/// example, MoveTo(2,3) then Horizontal(5,0) gives (2,0,3) and (7,0,3).
	/// </summary>
	public static ICollection<Math.Vector3F> A(IEnumerable<Utility.SvgHelper.SvgPathElement> svgpath) {
		List<Math.Vector3F> res = new List<Math.Vector3F> ();
		Func <Math.Vector3F> lastElementV = () => { return res.Count == 0 ? Math.Vector3F.Zero : res [res.Count - 1]; };
		foreach (var v in svgpath) {
			switch (v.	Type) {
			case Utility.	SvgHelper.	PathType.	MoveTo	:	res.Add (new Math.Vector3F (v.X,				0f, v.Y));								break;
			case Utility.	SvgHelper.	PathType.	Horizontal	:	res.Add (lastElementV () + new Math.Vector3F (v.X,				0f, v.Y));	break;
			case Utility.	SvgHelper.	PathType.	Vertical	:	res.Add (lastElementV () + new Math.Vector3F (v.X,				0f, v.Y));	break;
			case Utility.	SvgHelper.	PathType.	Closepath	:	break;
			default	:	break;
			}
		}
		return res;
	}

	public override Type A( ) { return typeof( PlayfieldItem ); }	
	 public PlayfieldDefinitionGroup	a( ) { return ( null == this.	Manager ) ? default( PlayfieldDefinitionGroup ) :	this.	Manager.	Playfields;	}

	internal override void		A(DefinitionManager manager) {
		if (null != manager) {
			this.	a(manager);
			// a() returns null without a Manager, so this call relies on a(manager) above.
			this.	a( ).	A( this );
			manager.	Repositories.	A( this );
			manager.	Roots.	A( this );
		}
	}
}
}
