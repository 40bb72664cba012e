/*
 * Tuning record for a car: the integer mode fields take the constants declared at the top, and the
 * float fields hold handling and damage limits. The constructor sets defaults for most fields.
 * SelfRightTimeStart, SelfRightTimeFull and WeaponType are left at 0, which for WeaponType is
 * WEAPON_TYPE_NONE.
 */
namespace Cars
{
    public class CarProperties
    {

        public const int ROTATION_CONTROL_TYPE_AUTO = 0;
        public const int ROTATION_CONTROL_TYPE_DIRECTION = 1;
        public const int ROTATION_CONTROL_TYPE_MANUAL = 2;

        public const int DRIVE_CONTROL_TYPE_NORMAL = 0;
        public const int DRIVE_CONTROL_TYPE_TARGETSPEED = 1;

        public const int WEAPON_TYPE_NONE = 0;
        public const int WEAPON_TYPE_ROCKET = 1;

        public float MaxMotorSpeed;
        public float SelfRightTimeStart;
        public float SelfRightTimeFull;
        public float SelfRightStrength;
        public float SelfRightCutoff;
        public float RotationControlStrength;

        /// <summary>
        /// Holds a DRIVE_CONTROL_TYPE constant, and WeaponType holds a WEAPON_TYPE constant.
        /// </summary>
        public int DriveControlType;
        public int WeaponType;
        /// <summary>
        /// Holds one of the ROTATION_CONTROL_TYPE constants; the default is AUTO, value 0.
        /// </summary>
        public int RotationControlType;

        public float MinThrottle;
        public float MaxThrottle;
        public float ThrottleChangeRate;


        public float WheelBrokenDistance;
        public float WheelBrokenResetTime;

        public float MaxHealth;

        public CarProperties()
        {
            RotationControlType = ROTATION_CONTROL_TYPE_AUTO;
            DriveControlType = DRIVE_CONTROL_TYPE_NORMAL;
            MaxMotorSpeed = 20f;
            SelfRightStrength = 50000f;
            RotationControlStrength = 50000f;
            SelfRightCutoff = 0.6f;
            MinThrottle = 0f;
            MaxThrottle = 1.0f;
            ThrottleChangeRate = 0.25f;
            WheelBrokenDistance = 1.5f;
            WheelBrokenResetTime = 0.5f;
            MaxHealth = 5.0f;
        }
    }
}
