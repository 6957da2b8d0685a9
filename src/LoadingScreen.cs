/*
 * Shows a loading screen prefab while the loader runs. OnAwake instantiates the prefab, fills in
 * the contact labels and hides the step markers. Each registered step appends a marker to the
 * progress label, and unregistering a step overwrites that step's character. Progress updates and
 * teardown react only to the mediator group, and OnLoaded destroys the screen.
 */
using System;
using Common.Linq;
using Life.Unity.Application;
using UnityEngine;

public sealed class LoadingScreen : UnityLoaderBrickBase
{
    private CastleLife.View.IUnityLoadingScreen loadingScreen;
    private UnityLoader unityLoader;
    /// <summary>
    /// Static, so these are shared by every instance and still hold their values after OnLoaded
    /// destroys the screen.
    /// </summary>
    private static Transform stepsParent;
    private static Transform stepOn;
    private static Transform stepOff;

    private UILabel labelProgress;

    public LoadingScreen()
    {
    }

    public override void Init(UnityLoader loader)
    {
        unityLoader = loader;
    }

    public override void OnAwake()
    {
        // Each step is null-checked, so a missing prefab or component leaves loadingScreen null
        // and the later progress and teardown calls do nothing.
        var l = Resources.Load(jdjfk.shhps.KTs());
        if(null != l)
        {
            var g = UnityEngine.Object.Instantiate(l) as GameObject;
            if(null != g)
            {
                loadingScreen = g.GetComponent(typeof(CastleLife.View.IUnityLoadingScreen)) as CastleLife.View.IUnityLoadingScreen;
                if(loadingScreen != null)
                {
                    loadingScreen.SetProgress(0.5f);
                    var s = unityLoader.SettingManager.Get(Life.Model.Setting.ContactId) as string;
                    // The prefix is added only to a non-empty contact value. A null or empty value
                    // is written to the labels unchanged, which includes inactive children.
                    if(!string.IsNullOrEmpty(s)) s = jdjfk.shhps.VyE() + s;
                    foreach(var contactLabel in g.GetComponentsInChildren<UILabel>(true).Where(label => string.Equals(label.name, jdjfk.shhps.BvW())))
                        contactLabel.text = s;
                    labelProgress = g.GetComponentsInChildren<UILabel>(true).FirstOrDefault(label => string.Equals(label.name, jdjfk.shhps.BAB()));
                    if(null != labelProgress) labelProgress.text = string.Empty;
                    stepsParent = g.GetComponentsInChildren<Transform>(true).FirstOrDefault(transform => string.Equals(transform.name, jdjfk.shhps.BoQ()));
                    stepOn = g.GetComponentsInChildren<Transform>(true).FirstOrDefault(transform => string.Equals(transform.name, jdjfk.shhps.BAo()));
                    if(null != stepOn)
                        stepOn.gameObject.SetActive(false);
                    stepOff = g.GetComponentsInChildren<Transform>(true).FirstOrDefault(transform => string.Equals(transform.name, jdjfk.shhps.BoK()));
                    if(null != stepOff)
                        stepOff.gameObject.SetActive(false);
                }
            }
        }
    }

    public override void OnRegisterLoadingStep(long step)
    {
        if(null != labelProgress) labelProgress.text += jdjfk.shhps.yc();
    }

    public override void OnUnregisterLoadingStep(long step)
    {
        // The else pairs with the inner if, so a null label does nothing. With a three-character
        // label, step 2 replaces index 1 with ':', while step 5 is out of range and appends
        // instead.
        if(null != labelProgress)
            if(step - 1 < labelProgress.text.Length)
        {
            char[] chars = labelProgress.text.ToCharArray();
            chars[step - 1] = ':';
            labelProgress.text = new string(chars);
        }
        else
        {
            labelProgress.text += jdjfk.shhps.Bi();
        }
    }

    public override void OnUpdateLoadingProgress(string groupName, float progress)
    {
        if(groupName != Initializer.MediatorGroupName)
            return;
        if(loadingScreen != null)
            loadingScreen.SetProgress(progress);
    }

    public override bool OnLoaded(string groupName)
    {
        // Returning false tells the loader that other groups are not handled here, and the screen
        // is kept for them.
        if(groupName != Initializer.MediatorGroupName)
            return false;
        if(loadingScreen != null)
        {
            loadingScreen.Destroy();
            loadingScreen = null;
        }

        return true;
    }
}
