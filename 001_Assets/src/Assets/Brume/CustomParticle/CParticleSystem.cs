/*
 * A MonoBehaviour that only holds a private renderer reference and defines no behaviour.
 */
using CustomParticle;
using UnityEngine;

namespace CustomParticle
{
    public class CParticleSystem : MonoBehaviour
    {
        private Particule.IParticuleRenderer _renderer;
    }
}
