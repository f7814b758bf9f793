/*
 * Serializable eye-tracking setting: the tracking type and an open flag.
 */
using RaldaVio.SDK.BundleObject;
using System;
using UnityEngine;

namespace RaldaVio.SDK.DTO.BundleObject
{
    [Serializable]
    public class EyeTrackingConfig
    {
        public EyeTrackingType TrackingType;
        public bool IsOpen;
    }

}
