/*
 * Per-camera render context for particles. ComputeGameWindow reads the camera's visible world
 * rectangle and derives its height as scale and its width and height as screenScale. Until it has
 * run, these values and GetWorldPos return zero-based results. GetWorldPos maps 0..1 screen
 * coordinates into that rectangle.
 */
using System;
using UnityEngine;

namespace CustomParticle
{
    [Serializable]
    public class RendererInfos
    {
        public string name;
        [SerializeField]
        private Camera _camera;
        public CParticleRenderer renderer;
        
        private Vector4 _gameWindow; // xy Min z w Max
        private float _scale;
        private Vector2 _screenScale;
        
        public Vector4 gameWindow
        {
            get{return _gameWindow;}
        }

        public float scale
        {
            get { return _scale; }
        }

        public Vector2 screenScale
        {
            get{return _screenScale;}
        }

        public void ComputeGameWindow()
        {
            var cam = _camera;

            // Viewport (0,0) is the bottom-left corner and (1,1) the top-right, giving the
            // world-space min and max.
            var min = (Vector2)cam.ViewportToWorldPoint(Vector3.zero);
            var max = (Vector2)cam.ViewportToWorldPoint(Vector3.one);

            _gameWindow = new Vector4(min.x, min.y, max.x, max.y);
            // For example, an orthographic camera of size 5 at 16:9 gives a height of 10 and a
            // width of about 17.78.
            _scale = _gameWindow.w - _gameWindow.y;
            _screenScale = new Vector2(_gameWindow.z - _gameWindow.x, _scale);
        }

        /// <summary>
        /// For example, a window minimum of (-8.89,-5), a size of (17.78,10) and pos01 (0.5,0.5)
        /// give (0,0).
        /// </summary>
        public Vector2 GetWorldPos(Vector2 pos01)
        {
            Vector2 pos = new Vector2(_gameWindow.x, _gameWindow.y) + new Vector2(pos01.x * _screenScale.x, pos01.y * _screenScale.y);
            return pos;
        }
    }
}
