/*
 * Keeps the MVC handler it is given; its three load methods have empty bodies, so calling them has
 * no effect.
 */
using Common.Mvc;

internal sealed class Plugins
{
    private readonly IMvcHandler mvc;

    public Plugins(IMvcHandler mvc)
    {
        this.mvc = mvc;
    }

    public void LoadAll()
    {
    }

    public void LoadTracking()
    {
    }

    public void LoadAdvertisement()
    {
    }
}
