/// <summary>
/// The five upgradable parts of a car.
/// </summary>
public enum CarComponent
{
    Motor,
    Fuel,
    Grip,
    Methane,
    Nitro
}
