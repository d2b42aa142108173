/*
 * Holds a multi-slot basket's data and tears it down once: Destroy force-crushes four parts and
 * destroys the image, and a flag blocks repeat calls.
 */
using UnityEngine;

namespace Match3Engine
{
	public class BigBasket
	{
		public int id;
		public int maxFrutis;
		public int fruitsCount;
		public GameObject basketImage;
		public BasketPart[] parts;
		public int x;
		public int y;
	    bool _destroying;
		public BigBasket()
		{
		}
		public void Destroy()
		{
            if (_destroying) return;
		    _destroying = true;
			for (int i=0; i<4; i++)
			{
				parts[i].TryCrush(true);
			}
            Object.Destroy(basketImage);
		}		
	}
}
