/*
 * A list of attribute entries addressed by list index; both accessors ignore ids that fall outside
 * the list.
 */
using System;
using System.Collections.Generic;

namespace RaldaVio.SDK.DTO.BundleObject
{
    /// <summary>
    /// Content of all attributes in avatar / building success
    /// </summary>
    ///
    [Serializable]
    public class AttributesContainer
    {
        public List<AttributeDTO> Container; 

        public AttributeDTO GetAttributeById(int id)
        {
            // The id is a list position, not a field of the attribute. A null or empty list, a
            // negative id or an id past the end gives null; for example, id 3 on a 3-item list.
            if (Container == null || Container.Count <= 0 || id < 0 || Container.Count <= id) return null;
            return Container[id];
        }
        public void SetAttributeValueById(int id, bool value)
        {
            AttributeDTO attr = GetAttributeById(id);
            if(attr == null) return;
            attr.SetValue(value);
        }
    }
}
