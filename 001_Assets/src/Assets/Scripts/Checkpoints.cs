/*
 * Declares checkpoint types: Checkpoint exposes an inspector-set sprite index (writable), offset
 * and speed (read-only), while CheckpointFlat only carries its interfaces.
 */
using UnityEngine;
using WimpNet;

public	class	Checkpoint : EnnemyWaveRoot, ICheckPoint
{
	[SerializeField] int _spriteIndex;
	public int spriteIndex{get{return _spriteIndex;} set{_spriteIndex=value;}}
	[SerializeField] float _offset;
	public	float	offset	{get{return _offset;}}
	[SerializeField] float _speed;
	public	float	speed	{get{return _speed;}}
}

public	class	CheckpointFlat : ICheckPoint, IEnnemyWaveRoot, TimedObject, IMarkEnnemy
{
}
