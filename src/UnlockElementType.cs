namespace Assets
{
    /// <summary>
    /// What the unlock window buys: a level, a car or one of a car's upgrades.
    /// </summary>
    public enum UnlockElementType
    {
        Level,
        Car,
        CarComponentMotor,
        CarComponentFuel,
        CarComponentWheels,
        CarComponentMethane,
        CarComponentNitro
    }
}
