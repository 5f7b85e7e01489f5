/*
 * Forwards the DeathFinished animation event to the assigned boss object by SendMessage.
 */
using UnityEngine;

public class Boss1DeathAnimationHandler : MonoBehaviour
{
    [SerializeField] GameObject BossGameObject;

    private void DeathFinished()
    {
        BossGameObject.SendMessage("DeathFinished");
    }
}
