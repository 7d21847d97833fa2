using Firebase.Database;
using UnityEngine;

/// <summary>
/// Writes the players' records of the leaderboard to the Firebase Realtime Database.
/// </summary>
public class SampleScript : MonoBehaviour
{
    /// <summary>
    /// Writes name, email and score under users/userId, over that player's earlier record.
    /// </summary>
    public void writeNewUser(string userId, string name, string email, string score)
    {
        DatabaseReference user = FirebaseDatabase.DefaultInstance.RootReference.Child("users").Child(userId);
        user.Child("name").SetValueAsync(name);
        user.Child("email").SetValueAsync(email);
        user.Child("score").SetValueAsync(score);
    }
}
