/*
 * Holds a 3D camera's position, look-at point and matrices, starting at (0, 60, 120) and looking
 * at the origin. Nothing here builds the view or projection matrix from them, so both stay all
 * zero until set through their properties.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cars
{
    public class Camera
    {
        Vector3 cameraPosition = new Vector3(0, 60, 120);
        Vector3 cameraLookAt = new Vector3(0, 0, 0);
        Matrix cameraProjectionMatrix;
        Matrix cameraViewMatrix;


        public Vector3 CameraPosition
        {
            get { return cameraPosition; }
            set { cameraPosition = value; }
        }
        public Vector3 CameraLookAt
        {
            get { return cameraLookAt; }
            set { cameraLookAt = value; }
        }
        public Matrix CameraProjectionMatrix
        {
            get { return cameraProjectionMatrix; }
            set { cameraProjectionMatrix = value; }
        }
        public Matrix CameraViewMatrix
        {
            get { return cameraViewMatrix; }
            set { cameraViewMatrix = value; }
        }

    }
}
