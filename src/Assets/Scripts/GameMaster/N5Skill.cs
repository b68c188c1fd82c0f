// Knight skills.
public class N5Skill
{
	// the knight table's skill_type
	public enum Type
	{
		/// <summary>
		/// NONE is 0, so a default Type means no skill.
		/// </summary>
		NONE = 0,
	}
}
