/// <summary>
/// Trap kind 2 ("magic" in TrapsManager's dictionary). Its behaviour is Trap's; the prefab gives its
/// values and sprites, and TrapsManager picks its placement sound by this type.
/// </summary>
public class MagicTrap : Trap
{
}
