using Common.Collection;
using Common.Serialization;
using Life.Model.Data;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
namespace Life.Model
{
#region TaskDefinition.cs

	/// <summary>
	/// A poco class representing the substructure 'Task'
	/// and containing some handling code for further processing.
	/// </summary>
	[ProtoContract]
	public sealed class TaskDefinition
		: RequirementDefinition
	{		
		///<remarks>
		///Cached list of the resolved highlight offers.
		///</remarks>
		private ICollection<OfferDefinition> internalHighlightOffersList;
		///<remarks>
		///Holds the property of HighlightOffers.(<see cref="TaskDefinition.HighlightOffers"/>)
		///</remarks>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private UInt32[] internalHighlightOffers;
		///<remarks>
		///Cached list of the resolved finish rewards.
		///</remarks>
		private ICollection<RewardDefinition> internalFinishRewardsList;
		///<remarks>
		///Holds the property of FinishRewards.(<see cref="TaskDefinition.FinishRewards"/>)
		///</remarks>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private UInt32[] internalFinishRewards;
		///<remarks>
		///Cached category resolved from its id.
		///</remarks>
		private CategoryDefinition internalLinkedCategoryDefinition;
		///<remarks>
		///Holds the property of Category.(<see cref="TaskDefinition.Category"/>)
		///</remarks>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private UInt32 internalCategory;
		///<remarks>
		///Cached shop resolved from its id.
		///</remarks>
		private InherenceDefinition internalLinkedShopDefinition;
		///<remarks>
		///Holds the property of Shop.(<see cref="TaskDefinition.Shop"/>)
		///</remarks>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private UInt32 internalShop;

		///<remarks>
		///Holds the property of IsFutureCheck.
		///</remarks>
		private Nullable<Boolean> internalIsFutureCheck = false;

		/// <remarks>
		/// Constructor for protobuf-net.
		/// </remarks>
		internal TaskDefinition()
		{}

		/// <summary>
		/// Completion for a quest step: a task flagged IsFutureCheck counts progress only from
		/// questStartTime onward, and every other requirement counts from long.MinValue, so earlier
		/// progress is included.
		/// </summary>
		public bool IsMissionStepCompleted(ItemManager itemManager, long questStartTime)
		{
			// The delegate is evaluated per requirement by the base check, so requirements that
			// are not TaskDefinition instances always get long.MinValue.
			Func<RequirementDefinition, long> getRequirmentCompleteTime = delegate(RequirementDefinition x)
			{
				TaskDefinition task = x as TaskDefinition;
				// IsFutureCheck is nullable, so comparing with true treats both null and false as
				// not future-checked.
				if (null != task && task.IsFutureCheck == true)
				{
					return questStartTime;
				}
				return long.MinValue;
			};

			return base.A(itemManager, getRequirmentCompleteTime);
		}

		public bool A(ItemManager itemManager, long questStartTime) { return IsMissionStepCompleted(itemManager, questStartTime); }

		public bool MatchesItem(ItemManager itemManager, long questStartTime) { return IsMissionStepCompleted(itemManager, questStartTime); }

		public long GrowingValue(ItemManager itemManager, long questStartTime) { return IsCompleted(itemManager, task => true == task.IsFutureCheck ? questStartTime : long.MinValue); }

		/// <summary>
		/// The caller decides the start time for this task alone; the delegate is invoked once with
		/// this instance before the base check runs.
		/// </summary>
		public long IsCompleted(ItemManager itemManager, Func<TaskDefinition, long> getRequirmentCompleteTime)
		{
			return base.Amount(itemManager, getRequirmentCompleteTime(this));
		}

		public override Type A()
		{
			return null;
		}

		/// <summary>
		/// Gets the definition group its groupId refers to.
		/// </summary>
		/// <value>Task Group</value>
		public TaskDefinitionGroup Group
		{
			// Returns null when the definition is not yet attached to a root, so callers of Group
			// must handle null.
			get { return Manager == null ? null : Manager.Tasks; }
		}

		/// <remarks>
		/// Adds the definition to the manager.
		/// </remarks>
		internal override void A(DefinitionManager manager)
		{
			if (manager != null)
			{
				// The root must be set before Group is read below, because Group resolves through
				// Manager and would be null otherwise.
				base.a(manager);
				//Set the group to which the entity definition belongs.
				Group.Add(this);
				//add created definition to the requirement manager
				manager.Requirements.Add(this);
				//add the task to the task manager
				manager.Roots.Add(this);
			}
		}

		///<remarks>
		///Gets the highlighted offers resolved from their ids.
		///</remarks>
		public ICollection<OfferDefinition> HighlightOffers
		{
			get
			{
				if (null == this.internalHighlightOffersList)
				{
					// Double-checked locking: the outer null test avoids the lock once the list is
					// built, and the inner test stops a second thread from rebuilding it.
					lock (SyncRoot)
					{
						if (null == this.internalHighlightOffersList)
						{
							// A null id array yields an empty, non-null list.
							int count = internalHighlightOffers == null ? 0 : this.internalHighlightOffers.Length;
							List<OfferDefinition> reactionDefinitionList = new List<OfferDefinition>(count);
							for (int i = 0; i < count; i++)
							{
								// Ids with no matching offer are dropped silently, so the list can
								// be shorter than the id array; three ids with one unknown give
								// two offers.
								OfferDefinition highlightOffer = Manager.Offers.Get(internalHighlightOffers[i]);
								if (null != highlightOffer)
								{
									reactionDefinitionList.Add(highlightOffer);
								}
							}

							// The list is cached after the first read, so ids set later are not
							// reflected.
							this.internalHighlightOffersList
								= new ReadOnlyList<OfferDefinition>(reactionDefinitionList);
						}
					}
				}
				return this.internalHighlightOffersList;
			}
		}

		///<remarks>
		///Ids of the highlighted offers, used for de-/serialization.
		///</remarks>
		[Property(PropertyName = "P111")]
		[ProtoMember(111)]
		internal UInt32[] HighlightOffersIds
		{
			private get { return this.internalHighlightOffers; }
			set { this.internalHighlightOffers = value; }
		}

		public ICollection<RewardDefinition> Rewards { get { return FinishRewards; } }

		///<remarks>
		///Gets the finish rewards resolved from their ids.
		///</remarks>
		public ICollection<RewardDefinition> FinishRewards
		{
			get
			{
				if (null == this.internalFinishRewardsList)
				{
					lock (SyncRoot)
					{
						if (null == this.internalFinishRewardsList)
						{
							int count = internalFinishRewards == null ? 0 : this.internalFinishRewards.Length;
							List<RewardDefinition> reactionDefinitionList = new List<RewardDefinition>(count);
							for (int i = 0; i < count; i++)
							{
								// Unknown reward ids are skipped, as with highlight offers.
								RewardDefinition finishReward = Manager.Rewards.Get(internalFinishRewards[i]);
								if (null != finishReward)
								{
									reactionDefinitionList.Add(finishReward);
								}
							}

							// The rewards list is built once and cached for the lifetime of this
							// instance.
							this.internalFinishRewardsList
								= new ReadOnlyList<RewardDefinition>(reactionDefinitionList);
						}
					}
				}
				return this.internalFinishRewardsList;
			}
		}

		///<remarks>
		///Ids of the finish rewards, used for de-/serialization.
		///</remarks>
		[Property(PropertyName = "P116")]
		[ProtoMember(116)]
		internal UInt32[] FinishRewardsIds
		{
			private get { return this.internalFinishRewards; }
			set { this.internalFinishRewards = value; }
		}

		/// <remarks>
		/// Gets or sets whether only progress after the quest start counts.
		/// </remarks>
		[ProtoMember(161)]
		[DefaultValue(false)]
		[Property(PropertyName = "P161")]
		public Nullable<Boolean> IsFutureCheck
		{
			get { return this.internalIsFutureCheck; }
			internal set { this.internalIsFutureCheck = value; }
		}

		/// <summary>
		/// Gets the category its id refers to.
		/// </summary>
		/// <value>CategoryDefinition</value>
		public CategoryDefinition Category
		{
			get
			{
				// Zero means no category; the lookup is cached without a lock, and a failed lookup
				// leaves the cache null so it is retried on the next read.
				if (CategoryId > 0
					&& null == internalLinkedCategoryDefinition)
				{
					internalLinkedCategoryDefinition = Manager.Categories.Get(CategoryId);
				}

				return internalLinkedCategoryDefinition;
			}
		}

		/// <remarks>
		/// Gets or sets the id of the category of this TaskDefinition.
		/// </remarks>
		[ProtoMember(172)]
		[DefaultValue(0)]
		[Property(PropertyName = "P172")]
		internal UInt32 CategoryId
		{
			get { return this.internalCategory; }
			set { this.internalCategory = value; }
		}

		/// <summary>
		/// Gets the shop its id refers to.
		/// </summary>
		/// <value>InherenceDefinition</value>
		public InherenceDefinition Shop
		{
			get
			{
				// Zero means no shop; an unresolved id is looked up again on each read because the
				// cache stays null.
				if (ShopId > 0
					&& null == internalLinkedShopDefinition)
				{
					internalLinkedShopDefinition = Manager.Inherences.Get(ShopId);
				}

				return internalLinkedShopDefinition;
			}
		}

		/// <remarks>
		/// Gets or sets the id of the shop of this TaskDefinition.
		/// </remarks>
		[ProtoMember(173)]
		[DefaultValue(0)]
		[Property(PropertyName = "P173")]
		internal UInt32 ShopId
		{
			get { return this.internalShop; }
			set { this.internalShop = value; }
		}
	}

#endregion TaskDefinition.cs
}
