/*
 * Declares a serializable UnityEvent that carries an EtheriumWorldType, so listeners can be wired
 * up in the Inspector.
 */
using System;
using RaldaVio.SDK.BundleObject;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RaldaVio.SDK.MonoBehaviours.Controllers.TokenSize
{
    [Serializable]
    public class TokenSizeEvent : UnityEvent<EtheriumWorldType>
    {
        
    }
}
