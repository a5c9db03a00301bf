/// <summary>
/// Pairs a damage amount with its type for CharacterStatus.Damage.
/// </summary>
public class DamageData {
    public DamageType type;
    public float amount;

    public DamageData(DamageType type, float amount) {
        this.type = type;
        this.amount = amount;
    }
}
