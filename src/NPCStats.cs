/*
 * Computes an NPC's battle numbers from the limbs attached to its connectors, starting each call
 * from HP 10, Muscle 0 and Balance 10.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NPCStats : MonoBehaviour
{
    public int HP;
    public int Muscle;
    public int Balance;

    public NPCGraphic GraphicRef;

    public void ToBattle(LimbConnector[] limbHolders)
    {
        HP = 10;
        Muscle = 0;
        Balance = 10;

        List<LimbGrabbable> limbs = new List<LimbGrabbable>();

        for (int i = 0; i < limbHolders.Length; i++)
        {
            var limb = limbHolders[i].Limb;
            if (limb != null)
            {
                limbs.Add(limb);

                // Large limbs add 3 muscle; any other size adds 1.
                if (limb.Size == LimbGrabbable.SizeEnum.Large)
                {
                    Muscle += 3;
                }
                else
                {
                    Muscle += 1;
                }
            }
        }

        var upperLimbs = limbs.Where(x => x.Type == LimbGrabbable.TypeEnum.Arm).ToList();
        // Balance loses 1 without exactly two arms and 1 more when the arms mix small with other
        // sizes. Legs cost 2 and 3 for the same cases.
        if (upperLimbs.Count != 2)
        {
            Balance--;
        }
        var upperMatchingSizes = upperLimbs.Where(x => x.Size == LimbGrabbable.SizeEnum.Small).ToList();
        if (upperMatchingSizes.Count != upperLimbs.Count)
        {
            if (upperMatchingSizes.Count != 0)
            {
                Balance--;
            }
        }

        var lowerLimbs = limbs.Where(x => x.Type == LimbGrabbable.TypeEnum.Leg).ToList();
        if (lowerLimbs.Count != 2)
        {
            Balance -= 2;
        }
        var lowerMatchingSizes = lowerLimbs.Where(x => x.Size == LimbGrabbable.SizeEnum.Small).ToList();
        if (lowerMatchingSizes.Count != lowerLimbs.Count)
        {
            if (lowerMatchingSizes.Count != 0)
            {
                Balance -= 3;
            }
        }

        // Example: two large arms plus one small and one large leg give Muscle 10 and Balance 7.
        Balance = Mathf.Clamp(Balance, 0, 10);

    }


    void Start()
    {
    }

    void Update()
    {
        
    }
}
