/*
 * Holds a product's display text, currency code and price; ProductInfo creates one and updates its
 * fields in place.
 */
using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
	[Serializable]
	public class ProductInfoMeta
	{
		public string title;
		public string description;
		public string currencyCode;
		public float price;

		public ProductInfoMeta(string title, string description, string currencyCode, float price)
        {
			this.title = title;
			this.price = price;
			this.currencyCode = currencyCode;
			this.description = description;
		}
	}
}
