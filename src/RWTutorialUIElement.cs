/// <summary>
/// The elements the tutorial's arrow can point at.
/// </summary>
public enum RWTutorialUIElement
{
	ShopButton,
	HousingButton,
	HouseButton,
	MilitaryButton,
	BarracksButton,
	CommercialButton,
	CoinBuildingButton,
	ConfirmBuildingButton,
	RecruitAxemanButton,
	TrainingUpspeed,
	OpenBarracks,
	ToWorldMap,
	ToCityView,
	AttackEnemyButton,
	SendScoutButton,
	SelectAxemenButton,
	AttackStrengthLabel,
	DefenseStrengthLabel,
	LaunchAttackButton,
	CityHallInfoButton,
	CityHallUpgradeButton,
	UpgradeBuildingButton
}
