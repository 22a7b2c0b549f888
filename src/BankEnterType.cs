/// <summary>
/// Names ways to enter a bank: from the left, right, top or bottom side, or after a cartoon.
/// </summary>
public enum BankEnterType {
  LEFT_ENTER = 0,
  RIGHT_ENTER = 1,
  TOP_ENTER = 2,
  BOTTOM_ENTER = 3,
  AFTER_CARTOON = 4,
}
