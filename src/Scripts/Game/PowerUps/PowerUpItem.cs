/*
 * Tracks how many of one power-up type are held, showing the item once any are added and hiding it
 * on reset.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class PowerUpItem : MonoBehaviour
{
   [SerializeField]
   private PowerUpType powerUpType;
   

   public Text countText;

   private int count;


   public PowerUpType PowerUpType => powerUpType;
   
   public int Count
   {
      get => count;
      private set
      {
         count = value;

         // A count of 0 or 1 shows no number; only 2 or more is written out.
         if (count > 1) 
            countText.text = count.ToString();
         else 
            countText.text = string.Empty;
      }
   }

   public void IncreaseCount()
   {
      Count++;
      if (!gameObject.activeSelf)
         gameObject.SetActive(true);
   } 

   public void ResetItem()
   {
      Count = 0;
      gameObject.SetActive(false);
   }

}
