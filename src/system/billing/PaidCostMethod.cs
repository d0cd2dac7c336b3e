namespace system.billing
{
	/// <summary>
	/// 支払いの結果を受け取るメソッド。
	/// </summary>
	/// <param name="paid">支払われたか。</param>
	public delegate void PaidCostMethod(bool paid);
}
