/*
 * Stores a list of timed particle animations as an asset. Each CTimedAnim pairs a start time,
 * duration and read curve with a CAnimData asset whose Actualize is overridden to change a
 * particle; CGradientAnim sets the render colour from a gradient.
 */
using UnityEngine;
using System;


namespace CustomParticle
{
    public class CAnimList : ScriptableObject
	{
		public Data data;

		/// <summary>
		/// An index outside anims throws.
		/// </summary>
		public CTimedAnim GetSpecificAnim(int index) {
			return data.anims[index];
		}

		[Serializable]
		public class Data {
			public CTimedAnim[] anims;
		}

	}

	[Serializable]
	public class CTimedAnim {
		public float startTime;
		public float duration;
		public AnimationCurve readCurve;
		[SerializeField]
		private CAnimData _data;
		public CAnimData data {
			get { return _data; }
		}
	}

    public class CAnimData : ScriptableObject
    {
        /// <summary>
        /// Does nothing by default; t01 is the progress value a subclass samples.
        /// </summary>
        public virtual void Actualize(CTransform transform, DefaultRenderInfo renderInfo, RendererInfos rendererInfos, CKinematicBody body, float t01, float dt) 
        {
        }
    }
    [System.Serializable]
    public class CGradientAnim : CAnimData
    {
        [System.Serializable]
        public class InternalData
        {
            public Gradient gradient;
        }

        [SerializeField]
        InternalData _data;

        public override void Actualize(CTransform transform, DefaultRenderInfo renderInfo, RendererInfos rendererInfos, CKinematicBody body, float t01, float dt)
        {
            // A null renderInfo leaves the colour unchanged.
            if(renderInfo != null)
            {
                renderInfo.color = _data.gradient.Evaluate(t01);
            }
        }

    }
}
