using UnityEngine;

/// <summary>
/// The Menu scene's controller; the Game scene reads only the category picked there.
/// </summary>
public class GameController : MonoBehaviour
{
    /// <summary>
    /// The category picked in the menu, set before the Game scene loads.
    /// </summary>
    public static CategoryItem choosedCategory;
}
