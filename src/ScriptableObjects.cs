/*
 * Plain serializable data classes describing an action animation, the colliders it drives, and a
 * movement animation; they hold only fields with defaults and no behaviour.
 */
using UnityEngine;

/// <summary>
/// Serializable so Unity shows and saves these as nested fields in the inspector of whatever
/// component holds them.
/// </summary>
[System.Serializable]
public class ActionState
{
    public string animationStateName;
    public AnimationClip animToPlay;
    public float animationDelay;
    public ColliderProperties colliderSettings;
    public bool snapPosition;
    public bool invulnerable, isHeavyAttack, isFallAnimation, isDowned, isGroundMove, ignoreCollision;
    public float animationDistance = 1.5f;
    public float animationSpeed = 1.35f;
    public float onCrossFadeNextAnimation = 0.7f,staminaCost = 1f,damage = 0.5f;
	public bool weaponCompatible = true;
    public string onCompleteAnimation = "OnCompleteAttack";
}

[System.Serializable]
public class ColliderProperties
{
    public Collider[] attackCollider;

    public Vector2[] colliderEnableAt;
    public bool applyKnockBack;
    public Vector3 forceToApply;
}

[System.Serializable]
public class MoveState
{
    public string animationStateName;
    public AnimationClip animToPlay;
    public float normalizeSpeed = 1.0f;
}
