/*
 * A free-look camera that keeps a position, a yaw and a pitch, and builds its view matrix by
 * rotating the fixed forward reference (0, 0, 1) by those angles. It starts at the origin, raised
 * to a height of 2. The pan calls turn the view, and Walk and Straife move the position along the
 * ground plane using yaw alone, all scaled by the inherited sensitivity.
 */
using Microsoft.Xna.Framework;

namespace Solroto.Graphics
{
    public class FirstPersonCamera : Camera
    {
        private Vector3 position_;
        private Vector3 reference_;
        private float yaw_;
        private float pitch_;

        public FirstPersonCamera()
        {
            position_ = new Vector3(0.0f, 0.0f, 0.0f);
            reference_ = new Vector3(0.0f, 0.0f, 1.0f);
            yaw_ = 0.0f;
            pitch_ = 0.0f;

            Height = 2.0f;
        }

        public override Matrix ViewMatrix
        {
            get
            {
                Matrix view;

                Vector3 look = Vector3.Transform(reference_, Matrix.CreateFromYawPitchRoll(yaw_, pitch_, 0.0f));
                
                // The target lies one unit along the look direction; only its direction matters to
                // CreateLookAt.
                Vector3 target = position_ + look;
                Vector3 upVector = new Vector3(0.0f, 1.0f, 0.0f);
                Matrix.CreateLookAt(ref position_, ref target, ref upVector, out view);

                return view;
            }
        }

        public override string ToString()
        {
            return "Pos: " + position_.ToString() + " Yaw: " + yaw_ + " Pitch: " + pitch_;
        }

        /// <summary>
        /// PanX changes pitch and PanY changes yaw; each adds the scaled amount with no clamping.
        /// </summary>
        public void PanX(float amount)
        {
            amount *= sensitivity_;
            
            float pitch = pitch_;

            pitch += amount;
            pitch_ = pitch;
        }

        public void PanY(float amount)
        {
            amount *= sensitivity_;
            float yaw = yaw_;

            yaw += amount;
            yaw_ = yaw;
        }

        public void Walk(float amount)
        {
            amount *= sensitivity_;
            // Only yaw is applied, so pitch never tilts movement and Height stays unchanged; at
            // yaw 0, walking moves along +Z.
            Vector3 direction = Vector3.Transform(reference_, Matrix.CreateRotationY(yaw_));
            
            position_ += direction * amount;
        }

        public void Straife(float amount)
        {
            amount *= sensitivity_;

            Vector3 direction = Vector3.Transform(reference_, Matrix.CreateRotationY(yaw_));

            // Turns the forward vector a quarter turn in the ground plane: forward (0, 0, 1) at
            // yaw 0 becomes (1, 0, 0), so a positive amount moves along +X.
            direction = new Vector3(direction.Z, 0.0f, -direction.X);

            position_ += direction * amount;
        }

        public float Height
        {
            get { return position_.Y; }
            set { position_.Y = value; }
        }

        public Vector3 Position
        {
            get { return position_; }
            set { position_ = value; }
        }

        public float Yaw
        {
            get { return yaw_; }
            set { yaw_ = value; }
        }

        public float Pitch
        {
            get { return pitch_; }
            set { pitch_ = value; }
        }

    }
}
