/// <summary>
/// Holds only the ERewardType enum, whose one value is Pack.
/// </summary>
public class RewardData {

    public enum ERewardType {
        Pack
    }
}
