/*
 * Seven furniture subcategories, numbered 0 to 6 in listed order.
 */
using System;

namespace RaldaVio.SDK
{
	[Serializable]
	public enum InventoryFurnitureSubcategory
	{
		Beds,
		Chairs,
		Lamps,
		Sofas,
		Storage,
		Tables,
		TVs
	} 
}
