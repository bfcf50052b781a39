/// <summary>
/// The player's vehicles, as named in the health and price tables.
/// </summary>
public enum VehicleType
{
	Ariel_Nomad,
	Chrysler_Prowler,
	Honda_CRV,
	LA_Ferrari,
	Leisure_Libero,
	Limo_Cadillac_Presidential,
	Mustang_fastback,
	Smart_ForTwo,
	Sports_monster,
	Toyota_Camry,
}
