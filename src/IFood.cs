using UnityEngine;

/// <summary>
/// Whether food can be eaten, or is dangerous, is judged per creature.
/// </summary>
public interface IFood
{
	Food Eat();
	bool IsDangerous(Creature creature);
	bool IsEatable(Creature creature);
	Vector2 GetPosition();
	float GetSize();
}
