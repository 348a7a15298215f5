/*
 * Per-bullet homing state, stored by value in `AngleCorrecteur.targetBullets`. After
 * `timeToTarget` has elapsed, `FindTarget` picks the nearest enemy bullet inside the weapon's
 * vision cone and radius. It records that bullet's index and its pool id. `RefreshTargetIndex`
 * keeps that record valid as enemy pools change, and `ActualizeRotation` turns the bullet toward
 * the target at `angularSpeedTarget`.
 */
using UnityEngine;
using System.Collections.Generic;
public struct TargetBullet
{
    private IBulletWeaponScriptable _weaponSource;


    bool _oneTargetWasFound;

    bool _targetSet;
    bool _targetLost;
    int _targetIndex;
    int _bulletsId;
    float _timeBeforeTargetRefresh;
    
    public bool targetIsSet { get { return _targetSet; } }
    /// <summary>
    /// Reads the weapon, so `Init` must have run for this slot first.
    /// </summary>
    public bool needToDie {
        get
        {
            return _weaponSource.dieWhenLoseTarget && _targetLost;
        } 
    }

    /// <summary>
    /// `_targetIndex` and `_bulletsId` are not reset, because they are only read while `_targetSet`
    /// is true.
    /// </summary>
    public void Init(IBulletWeaponScriptable weapon)
    {
        _timeBeforeTargetRefresh = weapon.timeToTarget;
        _weaponSource = weapon;
        _targetSet = false;
        _targetLost = false;
        _oneTargetWasFound = false;
    }
    public bool HasThisTarget(int index, int bulletsId)
    {
        return _targetSet && !_targetLost &&  _bulletsId == bulletsId && _targetIndex == index;
    }
    /// <summary>
    /// With `deleteIndex` 3 and `movedIndex` 7, a target at 3 is lost and a target at 7 becomes 3.
    /// A `movedIndex` of -1 never matches.
    /// </summary>
    public void RefreshTargetIndex(out bool needToDie, int deleteIndex, int movedIndex, int bulletsId)
    {
        needToDie = false;
        if (HasThisTarget(deleteIndex, bulletsId))
        {
            _targetLost = true;
        }
        else if(HasThisTarget(movedIndex, bulletsId))
        {
            _targetIndex = deleteIndex;
        }
    }
    public void ActualizeRotation(float dt, BulletMoverDirection bm, int index, List<ConfigIngame.BulletSEnnemyConfig> ennemies)
    {
        if (!_targetSet || _targetLost){
            // With no usable target the angle is 0, so cos is 1 and sin is 0, and the direction
            // stays unchanged.
            Rotate(bm, index, 0, dt, 1);
            return;
        }
            
        Vector2 position = bm.bullets.bullets[index].center;
        Vector2 direction = bm.directions[index];
        float initialRotationAngle = Mathf.Atan2(direction.y, direction.x);

        Vector2 targetDirection = ennemies[_bulletsId].bm.bullets.bullets[_targetIndex].center - position;

        float deltaOrientation = GetDeltaOrientation(targetDirection, initialRotationAngle);

        Rotate(bm, index, deltaOrientation, dt, 1);
    }

    void Rotate( BulletMoverDirection bm, int index, float angular, float dt, float speedModifier=1){
		// The turn per frame is `deltaOrientation·dt·angularSpeedTarget`. For example, 0.5 rad ×
		// 0.02 × 10 = 0.1 rad.
		AngleCorrecteur.tourne(bm ,index, angular, dt * _weaponSource.angularSpeedTarget, speedModifier);
    }
    public void RefreshTarget(float dt, BulletMoverDirection bm, int index, Vector2 currentPosition, List<ConfigIngame.BulletSEnnemyConfig> ennemies)
    {
        // The timer keeps counting down after expiry. Once it is below zero, a search runs on
        // every call while there is no target or the target was lost.
        _timeBeforeTargetRefresh -= dt;
        if (_timeBeforeTargetRefresh < 0)
        {
            if (!_targetSet)
            {
                FindTarget(currentPosition, ennemies,bm, index, false);
            }
            else
            {
                //we search another target only if the one was destroyed
                if (_targetLost)
                {
                    FindTarget(currentPosition, ennemies,bm, index, false);
                }
            }
        }
    }
    
    public void FindTarget(Vector2 currentPosition, List<ConfigIngame.BulletSEnnemyConfig> ennemies, BulletMoverDirection myBulletMover, int index, bool usePlayerAsVisionOrigin = true)
    {
        // Read from the first enemy config, so the list must not be empty. Both the origin and the
        // candidates are divided by it, so distances share one scale.
        float rewidth = ennemies[0].bm.bullets.rewidth;
        float visionAngle = _weaponSource.visionAngleInDegree * Mathf.Deg2Rad;
        float visionRadius = _weaponSource.visionRadius01;
        
        var visionOrigin = GetVisionOrigin(currentPosition, rewidth, usePlayerAsVisionOrigin);
        float visionOrientation = GetVisionOrientation(myBulletMover.directions[index], usePlayerAsVisionOrigin);

        // Starting at the vision radius rejects anything farther. The test subtracts the
        // candidate's size, but the stored value does not. For example, with radius 0.3, a bullet
        // at 0.32 with size 0.05 passes, and later candidates must then beat the 0.32 gap minus
        // their own size.
        float minDeltaMagnitude = visionRadius;
        int findedTargetIndex = -1;
        int findedBulletsId = -1;
        float findedDeltaOrientation = 0;
        for (int j = 0; j < ennemies.Count; j++)
        {
            var ennemie = ennemies[j];
            var bm = ennemie.bm;
            var bl = ennemies[j].bl;
            for (int i = 0; i < bm.bullets.count; i++)
            {
                // Bullets flagged in `immortel` are never chosen.
                if(bl.immortel[i] != 0)continue;
                Bullets.BulletData b = bm.bullets.bullets[i];
                BulletSprite s = bm.bullets.s[b.sprite];
                Vector2 position = b.center;
                if (position.x < 0 || position.y < 0 || position.x > 1 || position.y > 1)
                {
                    continue;
                }
                position.x /= rewidth;
                Vector2 targetDirection = position - visionOrigin;
                float deltaOrientation = GetDeltaOrientation(targetDirection, visionOrientation);
                float bulletSize = s.contentSize * b.size;
                float deltaMagnitude = targetDirection.magnitude;

                // The absolute value makes a negative configured angle act as positive. For
                // example, 45° accepts deviations up to ±45°.
                if (deltaMagnitude - bulletSize < minDeltaMagnitude && Mathf.Abs(deltaOrientation) < Mathf.Abs(visionAngle))
                {
                    minDeltaMagnitude = deltaMagnitude;
                    findedTargetIndex = i;
                    findedBulletsId = j;
                    findedDeltaOrientation = deltaOrientation;
                }
            }
        }

        if (findedTargetIndex >= 0)
        {
            _targetSet = true;
            _targetLost = false;
            _targetIndex = findedTargetIndex;
            _bulletsId = findedBulletsId;
            // The speed factor is applied only on the first acquisition, so retargeting never
            // multiplies the speed again.
            if (_weaponSource.setSpeedOnTarget && !_oneTargetWasFound)
            {
                myBulletMover.directions[index] *= _weaponSource.speedOnTarget;
            }
            _oneTargetWasFound = true;
        }
    }
    
    float GetDeltaOrientation(Vector2 targetDirection, float orientation)
    {
        float deltaOrientation = Mathf.Atan2(targetDirection.y, targetDirection.x) - orientation;
        // Maps the difference into (-π, π]. For example, 3π/2 becomes -π/2.
        deltaOrientation = (2 * Mathf.PI + deltaOrientation) % (2 * Mathf.PI);
        if (deltaOrientation > Mathf.PI) deltaOrientation -= 2 * Mathf.PI;
        return deltaOrientation;
    }
    float GetVisionOrientation(Vector2 currentDirection, bool usePlayer = true)
    {
        if (usePlayer)
        {
            // Atan2(1,0) is π/2, so the player-based cone faces straight up.
            return Mathf.Atan2(1, 0);
        }
        else
        {
            return Mathf.Atan2(currentDirection.y, currentDirection.x);
        }
    }
    Vector2 GetVisionOrigin(Vector2 currentPosition, float rewidth, bool usePlayer = true)
    {
        // `RefreshTarget` passes false, so there the bullet's own position and heading define the
        // cone.
        Vector2 visionOrigin = usePlayer ? Player.Current.center01 : currentPosition;
        visionOrigin.x /= rewidth;
        return visionOrigin;
    }
}
