/*
 * Keeps a running income and expense ledger per accounting period and category, plus a twelve-slot
 * table of monthly profit. Each Add writes to the chosen period, every longer period up to Yearly,
 * and Total. This lets the short periods be cleared with ResetIncome/ResetExpense while the longer
 * ones keep accumulating. RecordProfit snapshots the Monthly balance, so it has to run before the
 * Monthly entries are reset, or it records 0. Serialize and Deserialize share one fixed layout
 * over the same arrays.
 */
using java.io;
using kairo.unity.util;

namespace game
{
	/// <summary>
	/// 会計の期間。
	/// </summary>
	public enum BalanceRecordPeriod
	{
		Total,		// 累計
		Daily,		// 日会計
		Monthly,	// 月会計
		Yearly,		// 年会計
	}

	/// <summary>
	/// 会計の項目。
	/// </summary>
	public enum BalanceRecordType
	{
		Fare,		// 運賃
		Rent,		// 家賃
		Facility,	// 施設
		Train,		// 車両
		Staff,		// 研究員給与
	}

	/// <summary>
	/// 収支明細の管理クラス。期間ごとに項目別の収入と支出を記録する。
	/// </summary>
	public class BalanceRecordManager
	{
		private const int PERIOD_NUM = 4;
		private const int TYPE_NUM = 5;
		private const int MONTH_NUM = 12;

		private static BalanceRecordManager instance_;

		/// <summary>
		/// 収入。[期間][項目]
		/// </summary>
		private long[][] incomes_;

		/// <summary>
		/// 支出。[期間][項目]
		/// </summary>
		private long[][] expenses_;

		/// <summary>
		/// 月ごとの利益。[月]
		/// </summary>
		private int[] profits_;

		static BalanceRecordManager()
		{
			instance_ = new BalanceRecordManager();
		}

		private BalanceRecordManager()
		{
			Init();
		}

		public static BalanceRecordManager GetInstance()
		{
			return instance_;
		}

		public void Init()
		{
			incomes_ = new long[PERIOD_NUM][];
			expenses_ = new long[PERIOD_NUM][];
			for (int i = 0; i < PERIOD_NUM; i++) {
				incomes_[i] = new long[TYPE_NUM];
				expenses_[i] = new long[TYPE_NUM];
			}
			profits_ = new int[MONTH_NUM];
		}

		/// <summary>
		/// 収入を記録する。指定の期間と、それより長い期間(年会計、累計)に加算される。
		/// </summary>
		public void AddIncome(BalanceRecordPeriod period, BalanceRecordType type, long value)
		{
			Add(incomes_, period, type, value);
		}

		/// <summary>
		/// 支出を記録する。指定の期間と、それより長い期間(年会計、累計)に加算される。
		/// </summary>
		public void AddExpense(BalanceRecordPeriod period, BalanceRecordType type, long value)
		{
			Add(expenses_, period, type, value);
		}

		/// <summary>
		/// Relies on the enum order Total, Daily, Monthly, Yearly. AddIncome(Monthly, Fare, 500)
		/// adds 500 to the Monthly, Yearly and Total rows of Fare. A Daily entry reaches all four
		/// rows, and a Total entry reaches only Total.
		/// </summary>
		private void Add(long[][] records, BalanceRecordPeriod period, BalanceRecordType type, long value)
		{
			if (period == BalanceRecordPeriod.Total) {
				records[(int)BalanceRecordPeriod.Total][(int)type] += value;
				return;
			}
			for (int p = (int)period; p <= (int)BalanceRecordPeriod.Yearly; p++) {
				records[p][(int)type] += value;
			}
			records[(int)BalanceRecordPeriod.Total][(int)type] += value;
		}

		public long GetIncome(BalanceRecordPeriod period, BalanceRecordType type)
		{
			return incomes_[(int)period][(int)type];
		}

		public long GetExpense(BalanceRecordPeriod period, BalanceRecordType type)
		{
			return expenses_[(int)period][(int)type];
		}

		/// <summary>
		/// 期間の収入の小計。
		/// </summary>
		public long ComputeIncomeSubtotal(BalanceRecordPeriod period)
		{
			long sum = 0;
			foreach (long v in incomes_[(int)period]) {
				sum += v;
			}
			return sum;
		}

		/// <summary>
		/// 期間の支出の小計。
		/// </summary>
		public long ComputeExpenseSubtotal(BalanceRecordPeriod period)
		{
			long sum = 0;
			foreach (long v in expenses_[(int)period]) {
				sum += v;
			}
			return sum;
		}

		/// <summary>
		/// 期間の収支の合計(収入 - 支出)。
		/// </summary>
		public long ComputeTotal(BalanceRecordPeriod period)
		{
			return ComputeIncomeSubtotal(period) - ComputeExpenseSubtotal(period);
		}

		public void ResetIncome(BalanceRecordPeriod period)
		{
			System.Array.Clear(incomes_[(int)period], 0, TYPE_NUM);
		}

		public void ResetExpense(BalanceRecordPeriod period)
		{
			System.Array.Clear(expenses_[(int)period], 0, TYPE_NUM);
		}

		/// <summary>
		/// 月会計の合計を、その月の利益として記録する。
		/// </summary>
		/// <param name="month">月(0-11)。</param>
		public void RecordProfit(int month)
		{
			// Reads the live Monthly balance: 800 income minus 300 expense stores 500 for that
			// month.
			profits_[month] = (int)ComputeTotal(BalanceRecordPeriod.Monthly);
		}

		public int GetProfit(int month)
		{
			return profits_[month];
		}

		public void ResetProfits()
		{
			System.Array.Clear(profits_, 0, MONTH_NUM);
		}

		public void Serialize(OutputStream stream)
		{
			// For each period in enum order, writes incomes then expenses as 8-byte elements, then
			// writes the profits as 4-byte elements. Deserialize reads in exactly this order.
			for (int i = 0; i < PERIOD_NUM; i++) {
				StreamUtil.WriteArray(stream, incomes_[i], 8);
				StreamUtil.WriteArray(stream, expenses_[i], 8);
			}
			StreamUtil.WriteArray(stream, profits_, 4);
		}

		public void Deserialize(InputStream stream)
		{
			// Init zeroes every array first, so any slot that CopyInto skips or only partly fills
			// stays 0.
			Init();
			for (int i = 0; i < PERIOD_NUM; i++) {
				CopyInto(StreamUtil.ReadArray<long[]>(stream, 8), incomes_[i]);
				CopyInto(StreamUtil.ReadArray<long[]>(stream, 8), expenses_[i]);
			}
			CopyInto(StreamUtil.ReadArray<int[]>(stream, 4), profits_);
		}

		/// <summary>
		/// Copies only the overlap. A 3-element src into a 5-slot dst fills slots 0-2 and leaves
		/// 3-4 as they were. A longer src is cut to dst's length, and a null src leaves dst
		/// untouched.
		/// </summary>
		private static void CopyInto<T>(T[] src, T[] dst)
		{
			if (src != null) {
				System.Array.Copy(src, dst, System.Math.Min(src.Length, dst.Length));
			}
		}
	}
}
