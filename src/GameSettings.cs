public class GameSettings
{
	// base angle sizes for various objects on rings
	public const float PlayerStandartAngleSize = 10f;
	public const float CircleEnemyStandartAngleSize = 9f;
	public const float SawEnemyStandartAngleSize = 10f;
	public const float MarkLastResultAngleSize = 12f;
	public const float MarkRecordAngleSize = 12f;
	public const float CoinAngleSize = 6f;
	public const float HoleKeyAngleSize = 6f;

	/// <summary>
	/// Angle in degrees.
	/// </summary>
	public const float FinalRingHolePosition = 180f; // position of hole on final ring

	public const float FinalRingHoleSize = 30f; // size of hole on final ring
	/// <summary>
	/// With the standard player size of 10, a hole must be at least 5 degrees wide to jump through.
	/// </summary>
	public const float JumpThroughHoleMinimalAngleCoef = 0.5f; // minimal portion of player's angle size, with which he can jump through hole
	public const float IncidentActivateAngleChange = 0f;
	public const float RingItemMagnetizedSpeed = 8f; // ring items' speed when magnetized by player
	public const int HellUnlockScore = 66;

	public const float PlayDownscaleTime = 0.2f;
	public const float JumpAnimationTime = 0.06f;
	public const float JumpFixedAngle = 1f; // fixed half angle of player while jumping between rings
	/// <summary>
	/// The rotation speed is doubled while the player sits on the external radius.
	/// </summary>
	public const float ExternalRadiusRotationMult = 2f; // while sitting on external radius player moves faster
	public const float ScoreAnimationTime = 0.5f;
	public const float ScoreAnimationScale = 1.3f;
	public const float ScoreAnimationRingWidth = 0.03f;
	public const float RingScaleAnimationTime = 0.4f;
	public const float StartAnimationLogoAnimationTime = 0.3f;
	public const float StartAnimationRingsAnimationTime = 1f;
	public const float LoseShakeTime = 0.6f;
	public const float LoseShakeAmplitude = 10f;
	public const float GodModeBlinkTime = 0.1f;

	public const float PopupAppearTime = 0.4f;
	public const float PopupDisappearTime = 0.4f;
	public const float PopupBackAlpha = 0.8f;
	public const float ScreenMaskAppearTime = 0.4f;
	public const float ScreenMaskDisappearTime = 0.4f;
	public const float ActiveTaskOverlayTime = 3f;
	public const float MorphDelayTime = 1f;

	/// <summary>
	/// Delays in seconds before each tutorial step appears; the fourth one is counted from the ring
	/// change.
	/// </summary>
	public const float TutorialFirstStepDelay = 1f;
	public const float TutorialSecondStepDelay = 1f;
	public const float TutorialThirdStepDelay = 1f;
	public const float TutorialFouthStepDelay = 1f;
	public const float TutorialUIButtonActivationDelay = 0.5f;
	/// <summary>
	/// Angle in degrees of the hole on the first ring during the tutorial.
	/// </summary>
	public const float TutorialFirstRingHolePosition = 300f;

	/// <summary>
	/// Score used by the adaptive arcade A/B test stage.
	/// </summary>
	public const int ABArcadeTestAdaptiveScore = 20;

	public static EasingFunction.Function ScaleAnimationFunction = EasingFunction.Quadratic.InOut;
	public static EasingFunction.Function StartAnimationRingsFunction = EasingFunction.Exponential.InOut;
	public static EasingFunction.Function LoseShakeFunction = EasingFunction.Quadratic.In;
}
