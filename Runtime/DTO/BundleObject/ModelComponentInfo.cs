/*
 * A labelled count for one model component, with an info level. The string constructor parses the
 * count and stores 0 when the text is not a valid integer.
 */
using RaldaVio.SDK.Helpers;
using System;
using UnityEngine;

namespace RaldaVio.SDK.DTO.BundleObject
{
    [Serializable]
    public class ModelComponentInfo
    {
        public string Alias;
        public int Value;
        public int InfoLevel;

        public ModelComponentInfo() { }

        public ModelComponentInfo(string alias,string value,int infoLevel)
        {
            this.Alias = alias;

            try { Value = int.Parse(value); }
            catch (Exception e) { Value = 0; }

            this.InfoLevel = infoLevel;
        }
    }
}
