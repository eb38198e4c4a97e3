namespace Sage.Business.Shared
{
	/// <summary>
  /// Interface to determine whether or not to display a control related to a government
  /// field.
	/// </summary>
	public interface IFieldAvailable
	{
    /// <summary>Name of the field being checked.</summary>
    string FieldName {get; set;}

    /// <summary>Name of the table being checked.</summary>
    string TableName {get; set;}

    /// <summary>Determine if the field should be visible.</summary>
    bool Available ();
	}
}
