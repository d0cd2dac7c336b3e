using kairo.unity.ui;

namespace kairo.unity.form
{
	/// <summary>
	/// A screen on the form stack. The form manager calls Init when it is pushed, Update and Draw
	/// each frame (Update only while it is on top), Suspend when another form covers it, Resume
	/// when it is on top again and Finish when it leaves the stack.
	/// </summary>
	public class FormBase
	{
		private int id_;
		private string[] softLabels_ = new string[4];

		public FormBase(int id)
		{
			id_ = id;
		}

		public int GetId()
		{
			return id_;
		}

		public virtual bool Init()
		{
			return true;
		}

		public virtual bool Update()
		{
			return true;
		}

		public virtual void Draw(Graphics g)
		{
		}

		public virtual bool Resume()
		{
			return true;
		}

		public virtual void Suspend()
		{
		}

		public virtual bool Finish()
		{
			return true;
		}

		/// <summary>Puts form on top of the stack.</summary>
		public bool Push(FormBase form)
		{
			return FormManager.GetInstance().Push(form);
		}

		/// <summary>Takes this form off the stack.</summary>
		public bool Pop()
		{
			return FormManager.GetInstance().Pop(this);
		}

		/// <summary>The labels of the soft keys: left, right, and the third and fourth (null for none).</summary>
		public void SetSoftLabel(string left, string right, string soft3 = null, string soft4 = null)
		{
			softLabels_[0] = left;
			softLabels_[1] = right;
			softLabels_[2] = soft3;
			softLabels_[3] = soft4;
		}

		public string GetLeftSoftLabel()
		{
			return softLabels_[0];
		}

		public string GetRightSoftLabel()
		{
			return softLabels_[1];
		}

		/// <summary>
		/// The value a touch area shows as chosen; type is the area's value (its high 16 bits say
		/// what it sets). A form without such values gives 0.
		/// </summary>
		public virtual int GetTouchValue(int type, int index)
		{
			return 0;
		}

		/// <summary>Called when a touch area with value type is tapped; value is its low 16 bits.</summary>
		public virtual void SetTouchValue(int type, int value)
		{
		}
	}
}
