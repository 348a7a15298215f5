/*
 * Active weapon that launches one FireDevil per configured direction, pairing each with the speed
 * at the same index of _speed. It destroys all launched devils on quit.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FireItem : WeaponItem
{
    [HeaderAttribute("Specific")]
    [SerializeField] FireDevil _model;
    [SerializeField] RectTransform _parent;
    [SerializeField] List<Vector2> _directions;
    [SerializeField] List<float> _speed;
    [SerializeField] BulletMoverDirection[] _bullets;

    /// <summary>
    /// Holds every devil launched since the last quit, including ones already deactivated off
    /// screen, so OnQuit can destroy them.
    /// </summary>
    List<FireDevil> _currents = new List<FireDevil>();

    public override void Preload()
    {
        base.Preload();
    }
    
    protected override void OnAction(int level, int tier)
    {
        base.OnAction(level, tier);

        // _speed must have at least as many entries as _directions.
        for (int i = 0; i < _directions.Count; i++)
        {
            FireDevil model = Object.Instantiate(_model);

            model.transform.SetParent(_parent, true);
            model.transform.localScale = Vector3.one;

            model.Init(_directions[i], _speed[i], _bullets);
            _currents.Add(model);
        }
    }

    public override void OnQuit()
    {
        base.OnQuit();
        
        for (int i = 0; i < _currents.Count; i++)
        {
            Object.Destroy(_currents[i].gameObject);
        }
        _currents.Clear();
    }
}
