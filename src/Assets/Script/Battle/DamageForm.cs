/// <summary>
/// Holds a hit's fixed base damage and a settable extra amount added to it.
/// </summary>
public class DamageForm
{
    public DamageForm(int thatBaseDamage)
    {
        baseDamage = thatBaseDamage;
    }

    public int baseDamage { get; private set; }
    public int pumpingDamage { get; set; }
}
