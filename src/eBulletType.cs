/// <summary>
/// How a bullet runs: Particle bullets only play their tweens, Tan bullets go through the flight
/// phases and destroy themselves.
/// </summary>
public enum eBulletType
{
	Particle = 0,
	Tan,
}
