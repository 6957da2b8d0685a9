/*
 * Holds the runtime state of one offer (state, dependency items, call count, timeout, previous
 * index and start time) behind plain getter and setter methods and several alias properties. E()
 * derives a share count from timeout, call count and the definition's bA, and IsValidPurchase
 * joins a definition check with the charge invoices. A(ItemManager) resolves the definition,
 * attaches the item and registers it in its offer group; the item reports itself as NotPersistent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Common.Collection;
using ProtoBuf;
using Math = Common.Math;

namespace Life.Model
{
/// <summary>Eine solche Instanz repräsentiert ein konkretes Angebot.</summary>
/// <definition><see cref="OfferDefinition" /></definition>
[ProtoContract]
public sealed class OfferItem : RootItem
{
	/// <summary>
	/// These fields are hidden from the debugger view, and their setters below assign directly
	/// without raising any manager event.
	/// </summary>
	[DebuggerBrowsable( DebuggerBrowsableState.Never )]
	private OfferState state;
	[DebuggerBrowsable( DebuggerBrowsableState.Never )]
	private RootItem[] dependencies;
	[DebuggerBrowsable( DebuggerBrowsableState.Never )]
	private ushort callCount;
	[DebuggerBrowsable( DebuggerBrowsableState.Never )]
	private float timeout;
	[DebuggerBrowsable( DebuggerBrowsableState.Never )]
	private short previousIndex;
	[DebuggerBrowsable( DebuggerBrowsableState.Never )]
	private long startTime;

	internal OfferItem( ) { }

	public	OfferState					B( ) { return this.	state;	}
	public	OfferState					State { get { return this.	state;	} }
	public	OfferState					OfferState { get { return this.	state;	} }
	public	OfferState					GetState( ) { return this.	state;	}
	public			void				A( OfferState value ) { this.	state = value;	}

	public	RootItem[]					b( ) { return this.	dependencies;	}
	public			void				A( RootItem[] value ) { this.	dependencies = value;	}

	public	ushort						C( ) { return this.	callCount;	}
	public			void				A( ushort value ) { this.	callCount = value;	}

	public	float						c( ) { return this.	timeout;	}
	public			void				A( float value ) { this.	timeout = value;	}

	public	short						D( ) { return this.	previousIndex;	}
	public			void				A( short value ) { this.	previousIndex = value;	}

	public	long						d( ) { return this.	startTime;	}
	public			void				A( long value ) { this.	startTime = value;	}

	private static readonly IList<ChargeDefinition.ChargeInvoice> emptyInvoices = new ReadOnlyList<ChargeDefinition.ChargeInvoice>(new List<ChargeDefinition.ChargeInvoice>(0));
	/// <summary>
	/// Every OfferItem starts with the same shared empty instance, so assign a new sequence to
	/// Invoices instead of changing the default through a cast.
	/// </summary>
	public IEnumerable<ChargeDefinition.ChargeInvoice> Invoices = emptyInvoices;
	
	/// <summary>
	/// Multiplies timeout by call count and the definition's bA, then passes the product through
	/// MathFunctions.RoundUp before casting to uint.
	/// </summary>
	public ushort Count { get { return this.C( ); } }
	public ushort Quantity { get { return this.C( ); } }
	public float Share { get { return this.c( ); } }
	public float Bundles { get { return this.c( ); } }
	public uint ShareCount { get { return this.E( ); } }
	/// <summary>
	/// The definition check runs first and short-circuits; with no invoices Any is false, so
	/// e().A(itemManager) alone decides.
	/// </summary>
	public bool IsValidPurchase( ItemManager itemManager ) { return this.e( ).A( itemManager ) && !Common.Linq.Enumerable.Any( this.Invoices, invoice => invoice.Underflow ); }
	/// <summary>
	/// The ushort call count is widened to float before the product; for example timeout 0.5, call
	/// count 3 and bA 5 give 7.5, which is rounded up to 8.
	/// </summary>
	public uint E( ) { return (uint)Math.MathFunctions.RoundUp( this.c( ) * this.C( ) * (float)this.	e( ).	bA );	}
	public override string ToString( ) { return base.ToString( ) + string.Format( za.bhw.yk( ), this.	B( ), this.	C( ), this.	c( ) );	}

	private OfferDefinition castedDefinition;
	public	OfferDefinition				OfferDefinition { get { return this.	e( );	} }
	public new OfferDefinition Definition { get { return e(); } }
	public OfferDefinition GetDefinition( ) { return e( ); }
	 /// <summary>
	 /// The conditional returns the value it just assigned, so the first successful cast fills the
	 /// cache; while definition is null each call casts again.
	 /// </summary>
	 public OfferDefinition		e( ) { return (	null == (	Data.EntityDefinitionBase )	this.	castedDefinition ) ?
			(	this.		castedDefinition =  (	OfferDefinition )	this.		definition )	// Assignment important / darf nicht entfernt werden
		:	(	OfferDefinition )	this.	castedDefinition;	}
	/// <summary>Die (eindeutige) Gruppe, welcher die Instanz innerhalb der zugehörigen <code>ItemManager</code>-Instanz angehört.</summary>
	public OfferItemGroup			F( ) { return ( null == ( (	Data.EntityItemBase )	this ).	Manager ) ? default( OfferItemGroup ) :	(	OfferItemGroup )	( (	Data.EntityItemBase )	this ).	Manager.	f( );	}

	private static Type[] types = new Type[] { typeof(RootItem), typeof( OfferItem ) };
	internal override Type[] A( ) { return types; }

	internal override ItemManager.PersistenceType a( ) { return ItemManager.PersistenceType.NotPersistent; }
	internal override void A( ItemManager manager ) {
		if ( null != manager ) {
			OfferDefinition definition = default(OfferDefinition);
			// An aO the manager cannot resolve aborts before attaching, so the item joins no
			// group; with aO 0 the lookup and the definition assignment are skipped.
			if ( 0 < this.aO && ( null == ( definition = ( (	Data.DefinitionGroupCollection<OfferDefinition> )	manager.	Definitions.	Offers ).	A( this.	aO ) ) ) )
				return;	// Neuer Id will nicht in alter Datenbank auftauchen. Hier breche ich lieber 'hart' ab.
			this.a( manager );
			if ( 0 < this.aO && null != manager )
				base.A( (	Data.EntityDefinitionBase )	definition );
			// F() returns null while Manager is null, so this registration depends on a(manager)
			// above.
			this.	F( ).	a( this );
			manager.	b( ).	a( this );
		}
	}
}
}
