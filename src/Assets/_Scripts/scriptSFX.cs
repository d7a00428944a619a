// Sound IDs of the ship's own sounds, named by what the ship does; they index scriptSFXManager's table.
public static class scriptSFX
{
	public const int TYPE_UNIT_THRUST				= scriptSFXManager.SFX_THRUST;
	public const int TYPE_UNIT_THRUST_NO_FUEL		= scriptSFXManager.SFX_THRUST_NO_FUEL;
	public const int TYPE_UNIT_HEAL					= scriptSFXManager.SFX_HEAL;
	public const int TYPE_UNIT_WEAPON_MACHINE_GUN	= scriptSFXManager.SFX_FIRE_MACHINE_GUN;
	public const int TYPE_UNIT_WEAPON_FLAMER		= scriptSFXManager.SFX_FIRE_FLAMER;
	public const int TYPE_UNIT_HEALTH_LOW			= scriptSFXManager.SFX_WARNING_HEALTH_LOW;
	public const int TYPE_UNIT_FUEL_LOW				= scriptSFXManager.SFX_WARNING_FUEL_LOW;
	public const int TYPE_UNIT_HANGER				= scriptSFXManager.SFX_DOCK;
}
