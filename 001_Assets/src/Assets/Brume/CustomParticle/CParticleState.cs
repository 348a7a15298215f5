/*
 * Keeps a particle's 2D spatial state: a local transform split into origin and local parts, a
 * world transform, and a 2x2 matrix holding the world rotation and scale with optional flips.
 * Refresh derives world from the parent each frame and then rebuilds the matrix. The matrix
 * together with world.position forms the affine map that TransformPoint uses, and children read
 * both from their parent. CMatrix stores the 2x2 matrix in row-major order.
 */
using System;
using UnityEngine;

namespace CustomParticle
{
    [Serializable]
    public class CMatrix
    {
        /// <summary>
        /// Layout is [M00, M01, M10, M11], with rows first.
        /// </summary>
        public float[] array = new float[4];

        public CMatrix()
        {
            Reset();
        }

        /// <summary>
        /// One shared instance serves as the identity matrix when a node overrides its coordinate
        /// system.
        /// </summary>
        public static CMatrix identity = new CMatrix();

        public float M00
        {
            get{return array[0];}
            set { array[0] = value; }
        }

        public float M01
        {
            get { return array[1]; }
            set { array[1] = value; }
        }

        public float M10
        {
            get { return array[2]; }
            set { array[2] = value; }
        }

        public float M11
        {
            get { return array[3]; }
            set { array[3] = value; }
        }
        
        public void Reset()
        {
            M00 = 1;
            M01 = 0;
            M10 = 0;
            M11 = 1;
        }

        /// <summary>
        /// Copies element by element into the existing array, so the two matrices do not share
        /// storage.
        /// </summary>
        public void Copy(CMatrix matrix)
        {
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = matrix.array[i];
            }
        }
    }
    
    [Serializable]
    public class CParticleState
    {
        /// <summary>
        /// Refresh sets this each update. It is null for a root node or when the emitter ignores
        /// its parent.
        /// </summary>
        public CParticleState parent;
        public CCompositeTransform local = new CCompositeTransform();
        public CTransform world = new CTransform();
        public CMatrix matrix = new CMatrix();

        public void Reset()
        {
            local.Reset();
            world.Reset();
            matrix.Reset();
        }
        
        /// <summary>
        /// Maps a point through this state's own matrix and world position.
        /// </summary>
        public Vector2 TransformPoint(float x, float y)
        {
            return TransformPoint(new Vector2(x, y));
        }

        /// <summary>
        /// Applies only the parent's matrix, which suits directions. For example, with a parent at
        /// 90 degrees and scale 1, (0,1) maps to (-1,0).
        /// </summary>
        public Vector2 LocalTransformPoint(Vector2 point)
        {
            if (parent == null)
                return point;
            
            return TransformPoint(point, parent.matrix, Vector2.zero);
        }

        public Vector2 TransformPoint(Vector2 point)
        {
            return TransformPoint(point, matrix, world.position);
        }

        /// <summary>
        /// For example, a matrix scaling by 2 with no rotation, world (1,1) and point (3,0) give
        /// (7,1).
        /// </summary>
        public static Vector2 TransformPoint(Vector2 point, CMatrix matrix, Vector2 world)
        {
            
            // matrix = |M00 M01 world.x|
            //          |M10 M11 world.y|
            //          |0   0   1      |
            float posX = (point.x * matrix.M00) + (point.y * matrix.M01) + world.x;
            float posY = (point.x * matrix.M10) + (point.y * matrix.M11) + world.y;
	
            return new Vector2(posX, posY);
      
        }

        /// <summary>
        /// For a root, the flips negate world position directly. For a child, the parent's matrix,
        /// which carries the parent's flips, maps the local offset. Overriding the coordinate
        /// system keeps only the parent's translation, so local offsets are not rotated or scaled
        /// by the parent.
        /// </summary>
        public void Refresh(CParticleState parent, bool flipX, bool flipY, bool overrideCoordinateSystem, bool inheritScale, bool inheritRotation)
        {
            this.parent = parent;
            if (parent == null)
            {
                if (flipX)
                {
                    world.position.x = -local.positionX;
                }
                else
                {
                    world.position.x = local.positionX;
                }
                
                if(flipY)
                {
                    world.position.y = -local.positionY;
                }
                else
                {
                    world.position.y = local.positionY;
                }

                world.scale = new Vector2(local.scaleX, local.scaleY);
                world.orientation = local.orientation;
            }
            else
            {
                // Orientations add and scales multiply when inherited. For example, parent scale 2
                // and local scale 0.5 give 1.
                if (!overrideCoordinateSystem)
                    world.position = TransformPoint(new Vector2(local.positionX, local.positionY), parent.matrix, parent.world.position);
                else
                    world.position = TransformPoint(new Vector2(local.positionX, local.positionY), CMatrix.identity, parent.world.position);
                if (inheritScale)
                {
                    world.scale.x = parent.world.scale.x * local.scaleX;
                    world.scale.y = parent.world.scale.y * local.scaleY;
                }
                else
                {
                    world.scale = new Vector2(local.scaleX, local.scaleY);
                }

                if (inheritRotation)
                {
                    world.orientation = parent.world.orientation + local.orientation;
                }
                else
                {
                    world.orientation = local.orientation;
                }
            }
                

              
            // Builds rotation times scale. The first column (cos, sin) is scaled by x and the
            // second (-sin, cos) by y. For example, orientation 0 and scale (2,1) give M00 2 and
            // M11 1.
            float angle = world.orientation * Mathf.Deg2Rad;
            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);
            
            matrix.M00 = cos * world.scale.x;
            matrix.M10 = sin * world.scale.x;
            matrix.M01 = -sin * world.scale.y;
            matrix.M11 = cos * world.scale.y;

            //                |1 0|        |-1 0|
            // flipX matrix = |0 1|   OR   |0  1|
            if (flipX)
            {
                matrix.M00 *= -1;
                matrix.M01 *= -1;
            }
            
            //                |1 0 |       | 1 0 |
            // flipY matrix = |0 1 |   OR  | 0 -1|
            if (flipY)
            {
                matrix.M10 *= -1;
                matrix.M11 *= -1;
            }
        }

        /// <summary>
        /// Rebuilds the matrix from the current world orientation and scale without touching world,
        /// for states whose world values are set directly.
        /// </summary>
        public void RecomputeMatrix(bool flipX, bool flipY)
        {
            float angle = world.orientation * Mathf.Deg2Rad;
            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);
            
            matrix.M00 = cos * world.scale.x;
            matrix.M10 = sin * world.scale.x;
            matrix.M01 = -sin * world.scale.y;
            matrix.M11 = cos * world.scale.y;

            //                |1 0|        |-1 0|
            // flipX matrix = |0 1|   OR   |0  1|
            if (flipX)
            {
                matrix.M00 *= -1;
                matrix.M01 *= -1;
            }
            
            //                |1 0 |       | 1 0 |
            // flipY matrix = |0 1 |   OR  | 0 -1|
            if (flipY)
            {
                matrix.M10 *= -1;
                matrix.M11 *= -1;
            }
        }

        /// <summary>
        /// Copies values only, and parent is left as it was.
        /// </summary>
        public void Copy(CParticleState model)
        {
            local.Copy(model.local);
            world.Copy(model.world);
            matrix.Copy(model.matrix);
        }
    }
}
