/// <summary>
/// What a bite gives: health units (scaled by the size of what was eaten) and maybe poison.
/// </summary>
[System.Serializable]
public class Food
{
    public float health;
    public bool poison;
}
