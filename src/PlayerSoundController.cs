/*
 * Maps combat moments to sound clips: each On method plays its own clip, assigned on the
 * component, through the shared SoundManager instance, so callers need no clip references of their
 * own.
 */
using UnityEngine;

public class PlayerSoundController : MonoBehaviour {

    public AudioClip _staminaOut;
    public AudioClip _block;
    public AudioClip _damageWeak;
    public AudioClip _damageStrong;
    public AudioClip _potion;

    public void OnStaminaOut() {
        SoundManager.Instance.PlaySoundEffect(_staminaOut);
    }

    public void OnBlock() {
        SoundManager.Instance.PlaySoundEffect(_block);
    }

    public void OnDamageWeak() {
        SoundManager.Instance.PlaySoundEffect(_damageWeak);
    }

    public void OnDamageStrong() {
        SoundManager.Instance.PlaySoundEffect(_damageStrong);
    }

    public void OnPotion() {
        SoundManager.Instance.PlaySoundEffect(_potion);
    }
}
