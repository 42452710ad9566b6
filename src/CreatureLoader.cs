/*
 * Builds the current creature's body and abilities from the data stored in Progress. Fill keeps
 * the creature and its model in static fields, scales the skeleton, sets the layer and meatEater
 * from foodType, and adds the mouth. It then instantiates each improvement under the model and
 * joins every hand part to the part that follows it, filing it under claws or spikes. Abilities
 * are created last, because ability constructors such as Shooting read the spikes list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Assigns an improvment and ability files to the creature
/// </summary>
public static class CreatureLoader
{
    public static Creature creature;

    private static Transform parent;

    /// <summary>
    /// Set by ApplyImprovements before each CreateBodyPart call, because CreateBodyPart reads the
    /// prefab name from it.
    /// </summary>
    private static Progress.ImprovementInfo info;

    public static List<Hand> claws, spikes;

    /// <summary>
    /// Called in Main
    /// </summary>
    public static void Fill(Creature creature, bool abilities)
    {
        CreatureLoader.creature = creature;
        parent = creature.model;
        claws = new List<Hand>();
        spikes = new List<Hand>();
        Progress.ApplyBodyShape(Extension.GetChildren(creature.head.parent));
        // With foodType 0 the layer is 11, and with foodType 1 it is 9.
        creature.body.transform.GetChild(0).gameObject.layer = 11 - Progress.foodType * 2;
        creature.meatEater = Progress.foodType == 0;
        creature.mouthAnimation = Progress.ApplyFoodType(creature.head).GetComponent<Animation>();
        ApplyImprovements();
        if (abilities)
            ApplyAbilities(Progress.abilities, Progress.passiveAbility);
    }

    public static void ApplyAbilities(Progress.Ability[] abilities, Progress.Ability passiveAbility)
    {
        int length = abilities.Length;
        creature.abilities = new Script.Library.Ability.Ability[abilities.Length];
        for (int i = 0; i < length; i++)
        {
            Progress.Ability ability = abilities[i];
            // Each ability class is found by name in the Script.Library.Ability namespace and must
            // have a (Creature, int) constructor.
            creature.abilities[i] = (Script.Library.Ability.Ability)System.Activator.CreateInstance(System.Type.GetType("Script.Library.Ability." + ability.name), creature, ability.level);
        }
        switch (passiveAbility.name)
        {
            case "Swimming":
                creature.EnableSwimming(passiveAbility.level);
                break;
            case "Spider":
                creature.webWalker = true;
                break;
            case "Antidote":
                creature.poisonResistence = (1 - passiveAbility.level) * 0.5f;
                break;
        }
    }

    /// <summary>
    /// Adding team of improvment for every imprivented body part
    /// </summary>
    private static void ApplyImprovements()
    {
        List<HandInfo> hands = new List<HandInfo>();
        int count = 0, max = Progress.improvementInfos.Length;
        for (int k = 0; k < max; k++)
        {
            info = Progress.improvementInfos[k];
            // info is the object stored in Progress.improvementInfos, so posY is flipped only
            // while the part is placed and restored at the end of the pass.
            info.posY *= -1;
            Transform transform = CreateBodyPart();
            Progress.ApplyImprovement(transform, parent, info);
            if (info.hand)
                hands.Add(new HandInfo(count, info));
            // Tracks the child offset where the next improvement starts: 1 for a single part, or 2
            // when copy adds a mirrored twin.
            count += 1 + (info.copy.ToInt());
            info.posY *= -1;
        }
        // Skips the first two children of the model and rebuilds each later child's rotation from
        // its own Euler angles.
        for (int i = 2; i < parent.childCount; i++)
        {
            Transform transform = parent.GetChild(i);
            transform.rotation = Quaternion.Euler(transform.eulerAngles);
        }
        // ApplyHand moves a part out of the model, which shifts the indices of later siblings.
        // Going from the last hand back to the first keeps each stored index valid.
        hands.Reverse();
        foreach (HandInfo handInfo in hands)
        {
            int bonus = 1 + handInfo.info.copy.ToInt();
            if (handInfo.info.copy)
                ApplyHand(handInfo.i + 1, handInfo.info, bonus);
            ApplyHand(handInfo.i, handInfo.info, bonus);
        }
        creature.legsAnimation = Main.GetAllChildrenWithTag<Animation>(parent, "Leg");
    }

    /// <summary>
    /// Adding hand to the hand part
    /// </summary>
    private static void ApplyHand(int i, Progress.ImprovementInfo info, int bonus)
    {
        // The child after the hand's own objects (bonus of 1 or 2) is the part it holds. Its tag
        // decides whether the hand joins claws or spikes.
        Hand hand = parent.GetChild(i + 1).GetComponent<Hand>();
        Transform body = parent.GetChild(i + bonus + 1);
        hand.child = body;
        body.SetParent(hand.parent);
        body.localPosition = Vector3.zero;
        (body.tag == "Claw" ? claws : spikes).Add(hand);
    }

    /// <summary>
    /// Creating a body part due to imporvement info
    /// </summary>
    private static Transform CreateBodyPart()
    {
        // Looks up the prefab by info.name, so that field must already hold the current
        // improvement.
        return Object.Instantiate(Info.Body.allParts[info.name]).transform;
    }

    /// <summary>
    /// Pairs an improvement's child offset with its info so the hand can be joined after every part
    /// exists.
    /// </summary>
    private class HandInfo
    {
        public int i;
        public Progress.ImprovementInfo info;

        public HandInfo(int i, Progress.ImprovementInfo info)
        {
            this.i = i;
            this.info = info;
        }

    }

}
