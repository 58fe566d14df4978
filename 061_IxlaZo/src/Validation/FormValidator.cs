using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace IxlaZo.Validation
{
	/// <summary>
	/// Validates a whole form. A form never hands its validators over, so Validate finds them in
	/// the hosting form's fields and runs each one whose control is on that form.
	/// </summary>
	public class FormValidator : Component, ISupportInitialize
	{
		private Form hostingForm;
		private bool isValid = true;
		private ValidatorCollection validators = new ValidatorCollection();

		/// <summary>
		/// Raised after each Validate, when IsValid and Validators hold its result.
		/// </summary>
		public event EventHandler Validated;

		[Category("Behavior")]
		public Form HostingForm
		{
			get { return hostingForm; }
			set { hostingForm = value; }
		}

		/// <summary>
		/// True when every validator passed the last Validate; true before the first.
		/// </summary>
		public bool IsValid
		{
			get { return isValid; }
		}

		/// <summary>
		/// The validators that the last Validate ran.
		/// </summary>
		public ValidatorCollection Validators
		{
			get { return validators; }
		}

		public void Validate()
		{
			validators.Clear();
			isValid = true;
			for (Type type = hostingForm.GetType(); type != typeof(Form); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					BaseValidator validator = field.GetValue(hostingForm) as BaseValidator;
					if (validator == null || validator.ControlToValidate == null || !hostingForm.Contains(validator.ControlToValidate))
						continue;
					validator.Validate();
					validators.Add(validator);
					if (!validator.IsValid)
						isValid = false;
				}
			}

			if (Validated != null)
				Validated(this, EventArgs.Empty);
		}

		// No setting depends on another, so initialization needs no deferring.
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}
}
