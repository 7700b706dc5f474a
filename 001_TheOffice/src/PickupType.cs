/// <summary>
/// Pickup kinds; COUNT, the last member, is the number of kinds: eight.
/// </summary>
public enum PickupType {
	Coin,
	Shield,
	Bomb,
	Breadcrumbs,
	FixedCamera,
	Enlarge,
	Shrink,
	SlowDown,
	COUNT
}
