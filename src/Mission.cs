/// <summary>
/// Holds one mission parsed from a JSON object: id, name, content, progressAll, missionType and
/// iconType are read directly. reward is built as comma-separated text from whichever of the GD,
/// CY, EB, MC and FG keys are present, in that order, using strings from GlobalTextInfo. The
/// constructor leaves type and progressRate at their default values.
/// </summary>
public class Mission
{	
	public MissionDoneType type;
	
	private int _id;
	public int id
	{
		get { return _id; }
	}
	
	private string _name;
	public string name
	{
		get { return _name; }
	}
	
	private string _content;
	public string content
	{
		get { return _content; }
	}
	
	// reward content
	private string _reward;
	public string reward
	{
		get { return _reward; }
	}
	
	// progressRate for kill enemy number
	public int progressRate;
	
	// mission progressAll
	private int _progressAll;
	public int progressAll
	{
		get { return _progressAll; }
		set { _progressAll = value; }
	}
	
	// mission missionType
	private MissionType _missionType;
	public MissionType missionType
	{
		get { return _missionType; }
	}
	
	// mission icon type
	private int _iconType;
	public int iconType
	{
		get { return _iconType; }
		set { _iconType = value; }
	}
	
	public Mission( MiniJSON2.JSON js )
	{
		_id = js.ToInt( "Id" );
		_name = js.ToString( "Name" );
		_content = js.ToString( "Content" );
		_reward = string.Empty;
		if ( js.fields.ContainsKey( "GD" ) )
		{
			_reward = js.ToInt( "GD" ) + GlobalTextInfo.GetGlobalText(20044);
		}
		
		if ( js.fields.ContainsKey( "CY" ) )
		{
			// A comma is added only after some earlier reward part exists, so the first present
			// key never starts with one.
			if ( _reward != string.Empty )
			{
				_reward += ",";
			}
			
		_reward += js.ToInt( "CY" ) + GlobalTextInfo.GetGlobalText(20045);
		}
		
		if ( js.fields.ContainsKey( "EB" ) )
		{
			if ( _reward != string.Empty )
			{
				_reward += ",";
			}
			// EB holds a text id at index 0 and a count at index 1. It is shown as the looked-up
			// name, then "x" and the count.
			_reward += GlobalTextInfo.GetGlobalText( js.ToArray<int>( "EB" )[0] ) + 
					"x" + js.ToArray<int>( "EB" )[1];
		}

		if ( js.fields.ContainsKey( "MC" ) )
		{
			if ( _reward != string.Empty )
			{
				_reward += ",";
			}
			// Unlike EB and FG, MC puts the count first, then text 20055, then the name looked up
			// from index 0.
			_reward = _reward + js.ToArray<int>( "MC" )[1] + GlobalTextInfo.GetGlobalText(20055)
					+ GlobalTextInfo.GetGlobalText( js.ToArray<int>( "MC" )[0] );
		}

		if ( js.fields.ContainsKey( "FG" ) )
		{
			if ( _reward != string.Empty )
			{
				_reward += ",";
			}
			_reward += GlobalTextInfo.GetGlobalText( js.ToArray<int>( "FG" )[0] ) + 
					"x" + js.ToArray<int>( "FG" )[1];
		}

		// The ProgressRate key fills progressAll, the total; the public progressRate field is not
		// touched here.
		_progressAll = js.ToInt( "ProgressRate" );
		_missionType = (MissionType)js.ToInt( "Type" );
		_iconType = js.ToInt( "Icon" );
	}
}
