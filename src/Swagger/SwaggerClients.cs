namespace Renrador.Mobile.Core.Swagger
{
	using System = global::System;

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.12.2.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum UpdateOrderStatusViewModelOrderStatus
	{
		[System.Runtime.Serialization.EnumMember(Value = @"New")]
		New = 0,
		[System.Runtime.Serialization.EnumMember(Value = @"PhotoUploaded")]
		PhotoUploaded = 1,
		[System.Runtime.Serialization.EnumMember(Value = @"NotAllPhotoUploaded")]
		NotAllPhotoUploaded = 2,
		[System.Runtime.Serialization.EnumMember(Value = @"QCed")]
		QCed = 3,
		[System.Runtime.Serialization.EnumMember(Value = @"OptionsApplied")]
		OptionsApplied = 4,
		[System.Runtime.Serialization.EnumMember(Value = @"WaitingForPayment")]
		WaitingForPayment = 5,
		[System.Runtime.Serialization.EnumMember(Value = @"PaymentValidation")]
		PaymentValidation = 6,
		[System.Runtime.Serialization.EnumMember(Value = @"PaymentReceived")]
		PaymentReceived = 7,
		[System.Runtime.Serialization.EnumMember(Value = @"PaymentError")]
		PaymentError = 8,
		[System.Runtime.Serialization.EnumMember(Value = @"Approved")]
		Approved = 9,
		[System.Runtime.Serialization.EnumMember(Value = @"Printing")]
		Printing = 10,
		[System.Runtime.Serialization.EnumMember(Value = @"Printed")]
		Printed = 11,
		[System.Runtime.Serialization.EnumMember(Value = @"Delivering")]
		Delivering = 12,
		[System.Runtime.Serialization.EnumMember(Value = @"AvailableForPickup")]
		AvailableForPickup = 13,
		[System.Runtime.Serialization.EnumMember(Value = @"Canceled")]
		Canceled = 14,
		[System.Runtime.Serialization.EnumMember(Value = @"Completed")]
		Completed = 15,
		[System.Runtime.Serialization.EnumMember(Value = @"Resend")]
		Resend = 16,
		[System.Runtime.Serialization.EnumMember(Value = @"Duplicate")]
		Duplicate = 17,
		[System.Runtime.Serialization.EnumMember(Value = @"WaitingForFiles")]
		WaitingForFiles = 18,
		[System.Runtime.Serialization.EnumMember(Value = @"OrderHasAllFiles")]
		OrderHasAllFiles = 19,
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "9.12.2.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum UpdateUserViewModelPreferedCommunicationChannel
	{
		[System.Runtime.Serialization.EnumMember(Value = @"Email")]
		Email = 0,
		[System.Runtime.Serialization.EnumMember(Value = @"Viber")]
		Viber = 1,
		[System.Runtime.Serialization.EnumMember(Value = @"Telegram")]
		Telegram = 2,
		[System.Runtime.Serialization.EnumMember(Value = @"WhatsApp")]
		WhatsApp = 3,
		[System.Runtime.Serialization.EnumMember(Value = @"Phone")]
		Phone = 4,
	}
}
