/*
 * Draws an immediate-mode GUI list for one demand item. Each offer row shows the fee resource
 * name, the hourly yield and the available amount, and has a button that raises Buy through
 * OnEvent and a Book button that sends a notification through Controller. Below the rows, a button
 * that raises Apply is drawn when the demand's FinishGuaranteed is true, and a label is drawn
 * otherwise. Facade, Controller and OnEvent are public fields that must be assigned, and
 * SetDemandItem must be called before the first OnGUI.
 */
using System;
using System.Reflection;
using UnityEngine;
using Common.Linq;
using Common.Mvc;
using Life.Model;
using Life.Model.Data;
using Life.Controller;

[Obfuscation(Exclude = true, ApplyToMembers = true)]
public class TradingPostUI : MonoBehaviour
{
    private const Single Space = 20.0f;

    public Life.Unity.Model.UnityViewProxy Facade;

    public Common.Mvc.IController Controller;

    public Action<Life.Unity.Model.ViewEventArguments> OnEvent;

    public Life.Model.DemandItem DemandItem
    {
        get;
        private set;
    }

    public void SetDemandItem(Life.Model.DemandItem item)
    {
        this.DemandItem = item;
    }

    public void HandleViewStateChanged(Life.Model.DemandViewState previousViewState)
    {
    }

    private void OnGUI()
    {
        GUILayout.BeginVertical();
        // Leaves a fixed 150-pixel gap above the first row.
        GUILayout.Space(150.0f);

        // Unity can call OnGUI several times per frame, so each call rebuilds these rows and
        // values.
        foreach (var consumable in this.DemandItem.Offers)
        {
            GUILayout.BeginHorizontal();

            var text = string.Empty;
            RootDefinition resourceDefinition = null;
            Int64 yieldPerHour = 0L, available = 0;

            if (null != consumable.ScenarioOffer)
            {
                // The resource and the yield both come from the first element returned by d().
                resourceDefinition = consumable.ScenarioOffer.Definition.d()
                                               .First()
                                               .FeeDefinition;

                yieldPerHour = consumable.ScenarioOffer.Definition.d().First().CalculateFee(
                                              consumable.Count, 
                                              consumable.Share);

                // The as-cast gives null when the fee definition is not a ResourceDefinition.
                available = (this.Facade.ModelProxy
                                        .C()
                                        .GetItemAmount(resourceDefinition as ResourceDefinition));

                // Example: with a yield of 30 and 120 available, the button reads the resource
                // name followed by " - 30/hr, Available: 120".
                text = resourceDefinition.Name + " - "
                                                       + yieldPerHour
                                                       + "/hr, Available: "
                                                       + available;
            }

            // Executed items, and items without an offer, get an empty row with no Buy
            // or Book buttons.
            if (consumable.Executed.HasValue
                    && consumable.Executed.Value)
            {
            }
            else
            {
                if (null == consumable.ScenarioOffer)
                {
                }
                else
                {
                    // The offer button raises Buy with the consumable as its object argument;
                    // without an OnEvent listener, the click has no effect.
                    if (GUILayout.Button(text))
                    {
                        if (null != this.OnEvent)
                        {
                            this.OnEvent.Invoke(new Life.Unity.Model.ViewEventArguments(
                                    Life.Unity.Model.ViewEventAction.Buy,
                                    Res.Ida,
                                    consumable));
                        }
                    }

                    // Book sends the resource id, with the computed hourly yield as the amount,
                    // straight to the controller without going through OnEvent.
                    if (GUILayout.Button("Book"))
                    {
                        this.Controller.SendNotification(new PlayerBookNotification
                                {
                                        DefinitionId = resourceDefinition.Id,
                                        Amount = yieldPerHour
                                });
                    }
                }
            }

            // Every row closes its horizontal group here, including rows without buttons, which
            // keeps the GUILayout groups balanced.
            GUILayout.EndHorizontal();
        }

        // A delete button appears only once every offer of the demand was executed; otherwise a label is
        // shown in its place.
        if (this.DemandItem.FinishGuaranteed)
        {
            if (GUILayout.Button(Res.DSc))
            {
                if (null != this.OnEvent)
                {
                    // Apply carries only the parameter string and no consumable.
                    this.OnEvent.Invoke(new Life.Unity.Model.ViewEventArguments(
                            Life.Unity.Model.ViewEventAction.Apply,
                            Res.IdP));
                }
            }
        }
        else
        {
            GUILayout.Label(Res.LId);
        }
        
        GUILayout.EndVertical();
    }
}
