/*
 * Each method has an empty body, so calls to set up ads, show, hide or remove banners, or load and
 * show interstitials have no effect.
 */
using UnityEngine;

public class CustomIAds
{
    public void Initialise(GameObject listenerGameObj)
    {
    }

    public void ShowBanner ()
    {
    }

    public void HideBanner ()
    {
    }

    public void RemoveBanner ()
    {
    }

    public void LoadInters ()
    {
    }
         
    public void ShowInters ()
    {
    }
}
