/*
 * Charge definitions describe a fee paid in another root definition. The fee is either fee amount
 * × item amount × weight or the result of an RPN formula over those values. Invoice collects an
 * offer item's charges into one ChargeInvoice per fee definition, pairing the summed fee with the
 * stock level the ItemManager reports for it. ChargeInvoice then derives the shortfall and
 * visibility. FeeDefinition is resolved lazily through Group.Roots.
 */
using Common.Linq;
using ProtoBuf;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace Life.Model
{
  [ProtoContract]
  public sealed class ChargeDefinition : RootDefinition
  {
    private RootDefinition internalFeeDefinition;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private uint feeDefinition;
    /// <summary>
    /// These defaults match the DefaultValue attributes below: a fee of 1, not internal, and no
    /// formula.
    /// </summary>
    private long internalFeeAmount = 1L;
    private bool? internalIsInternal = false;
    private string internalFeeFormula = string.Empty;

    internal ChargeDefinition()
    {
    }

    /// <summary>
    /// Charges, amount and weight are read from the item before itemManager is checked. Charges
    /// that share a fee definition are merged. For example, two charges on fee id 5 costing 10 and
    /// 4 give one invoice with TotalFeeAmount 14, and the stock amount is looked up once.
    /// </summary>
    public static ICollection<ChargeInvoice> Invoice(OfferItem item, ItemManager itemManager)
    {
      var charges = item.e().d();
      var amount = item.C();
      var weight = item.c();

      if (null == itemManager)
      {
        throw new System.ArgumentNullException("itemManager");
      }

      // A zero amount is rejected before any invoice is built.
      if (amount == 0)
      {
        throw new System.ArgumentException("Parameter Amount must be greater than 0.");
      }

      var dictionary = new Dictionary<uint, ChargeInvoice>(charges.Count);

      foreach (var charge in charges)
      {
        var feeDefinition = charge.FeeDefinition;

        if (null == charge.FeeDefinition)
        {
          throw new System.InvalidOperationException("Fee definition for charge definition: " + charge.Id + " not found.");
        }

        ChargeInvoice invoice;

        if (!dictionary.TryGetValue(feeDefinition.Id, out invoice))
        {
          var totalStockAmount = itemManager.A(charge.FeeDefinition);

          invoice = new ChargeInvoice
                    {
                        ChargeDefinition = charge,
                        TotalStockAmount = totalStockAmount,
                        TotalFeeAmount = 0,
                    };

          dictionary.Add(feeDefinition.Id, invoice);
        }

        invoice.TotalFeeAmount += charge.CalculateFee(amount, weight);
      }

      return dictionary.Values;
    }

    public long CalculateFee(ushort itemAmount, float itemWeight)
    {
      long retVal;

      // Without a formula, the product is computed in float and passed to RoundUp; for example, 3
      // × 2 × 1.5 gives 9. A formula result is rounded up with Math.Ceiling.
      if (string.IsNullOrEmpty(feeFormula))
      {
        retVal = Common.Math.MathFunctions.RoundUp(feeAmount * itemAmount * itemWeight);
      }
      else
      {
        var parser =
          new FeeExpression(this, itemAmount, itemWeight);

        retVal = (long) System.Math.Ceiling(parser.Parse(feeFormula));
      }

      return retVal;
    }

    /// <summary>
    /// Removes the first item from E() whose e() equals itemUniqueId, passing its an value, and
    /// reports whether one was found. A null manager throws.
    /// </summary>
    internal static bool A(ItemManager itemManager, uint itemUniqueId)
    {
      if (null == itemManager)
      {
        throw new System.ArgumentNullException("itemManager");
      }

      var itemToRemove = itemManager.E().FirstOrDefault(x => x.e() == itemUniqueId);

      if (null != itemToRemove)
      {
        Log.Severe(nameof(ChargeDefinition), "Magically I removed an Item with itemUniqueId: {0} yeah! Here it comes => {1}", itemUniqueId, itemToRemove);
        itemManager.E().a(itemToRemove.an);
        return true;
      }
      return false;
    }

    public override System.Type A()
    {
      return typeof (ChargeItem);
    }

    public ChargeDefinitionGroup ChargeDefinitionGroup
    {
      get { return Group == null ? null : Group.Charges; }
    }

    internal override void A(DefinitionManager itemManager)
    {
      if (itemManager != null)
      {
        base.a(itemManager);
        ChargeDefinitionGroup.Add(this);
        itemManager.Roots.Add(this);
      }
    }

    public RootDefinition FeeDefinition
    {
      get
      {
        // A zero reference means no fee and returns null. A lookup that returns null is not
        // cached, so it is tried again on the next read.
        if (0 < feeDefinition && null == internalFeeDefinition)
        {
          internalFeeDefinition = Group.Roots.Get(feeDefinition);
        }

        return internalFeeDefinition;
      }
    }

    public RootDefinition Definition { get { return FeeDefinition; } }

    public long Amount { get { return feeAmount; } }

    /// <summary>
    /// Builds a reward carrying the same id, fee amount, fee reference and internal flag, then
    /// passes the manager to reward.a.
    /// </summary>
    internal RewardDefinition ToReward(DefinitionManager manager) { var reward = new RewardDefinition { Id = Id, GainAmount = feeAmount, GainDefinitionId = FeeDefinitionReference, IsInternal = isInternal }; reward.a(manager); return reward; }

    [DefaultValue(0)]
    [ProtoMember(30)]
    [Common.Serialization.Property(PropertyName = "P30")]
    internal uint FeeDefinitionReference
    {
      get { return feeDefinition; }
      set { feeDefinition = value; }
    }

    [Common.Serialization.Property(PropertyName = "P31")]
    [DefaultValue(1)]
    [ProtoMember(31)]
    public long feeAmount
    {
      get { return internalFeeAmount; }
      internal set { internalFeeAmount = value; }
    }

    [Common.Serialization.Property(PropertyName = "P180")]
    [DefaultValue(false)]
    [ProtoMember(180)]
    internal bool? isInternal
    {
      get { return internalIsInternal; }
      set { internalIsInternal = value; }
    }

    [DefaultValue("")]
    [ProtoMember(196)]
    [Common.Serialization.Property(PropertyName = "P196")]
    internal string feeFormula
    {
      get { return internalFeeFormula; }
      set { internalFeeFormula = value; }
    }

    /// <summary>
    /// Per-fee result of Invoice. Every visibility-style predicate here returns the same value:
    /// true unless the charge is internal.
    /// </summary>
    public class ChargeInvoice
    {
      public long TotalStockAmount;
      public long TotalFeeAmount;
      public ChargeDefinition ChargeDefinition;

      public bool IsInternal
      {
        // A null isInternal counts as not internal.
        get { return true == ChargeDefinition.isInternal; }
      }

      public bool IsVisible() { return !IsInternal; }

      public bool IsPrimary() { return IsVisible(); }

      public bool IsEnabled() { return IsVisible(); }

      public bool IsDebitEvent() { return IsVisible(); }

      public bool IsPurchase { get { return IsVisible(); } }

      public bool HasPresentationData { get { return IsVisible(); } }

      public bool A() { return IsVisible(); }

      public bool b() { return Underflow; }

      public long GetAmount() { return OriginalFeeAmount; }

      public RootDefinition GetResource() { return FeeDefinition; }

      public RootDefinition a() { return FeeDefinition; }

      public long B() { return GetAmount(); }

      public RootDefinition FeeDefinition
      {
        get { return ChargeDefinition.FeeDefinition; }
      }

      public RootDefinition StockTypeDefinition { get { return FeeDefinition; } }

      public RootDefinition GetRootDefinition() { return FeeDefinition; }

      public long OriginalFeeAmount
      {
        // Equals TotalFeeAmount minus TotalStockAmount. Stock 10 and fee 14 give 4, the shortfall,
        // and Underflow is then true. With enough stock, the value is zero or negative.
        get { return (TotalStockAmount - TotalFeeAmount)*-1; }
      }

      public bool Underflow
      {
        get { return TotalStockAmount < TotalFeeAmount; }
      }
    }

    private sealed class FeeExpression : Common.Math.RpnParser.RpnExpressionBase
    {
      private readonly ChargeDefinition chargeDefinition;
      private readonly ushort count;
      private readonly float share;

      public FeeExpression(ChargeDefinition chargeDefinition, ushort count, float share)
      {
        this.chargeDefinition = chargeDefinition;
        this.count = count;
        this.share = share;
      }

      public double Parse(string expression)
      {
        // Any parse or conversion error is swallowed and treated as 0.0, which makes the fee 0.
        try
        {
          return System.Convert.ToDouble((Parse(Common.Math.RpnParser.MathParser.Instance(), expression)));
        }
        catch (System.Exception)
        {
        }

        return 0.0;
      }

      protected override string OnGetOperand(string textTerm)
      {
        // The recognised operands are amount, weight and fee_amount, written in invariant culture
        // so decimals use a point. Any other term becomes 0.
        switch (textTerm)
        {
          case "amount":
            return count.ToString(System.Globalization.CultureInfo.InvariantCulture);

          case "weight":
            return share.ToString(System.Globalization.CultureInfo.InvariantCulture);

          case "fee_amount":
            return chargeDefinition.feeAmount.ToString(System.Globalization.CultureInfo.InvariantCulture);

          default:
            return "0";
        }
      }
    }
  }
}
