/*
 * Holds one airline's code, name, call sign, country and favorite flag as a simple mutable record.
 * It can also turn that record into a display label or a semicolon-separated line.
 */
namespace P2ADataLinq.Data
{
  public partial class Airline
  {
    #region private Property

    private string m_Code;
    private string m_Name;
    private string m_CallSign;
    private string m_Country;
    private bool m_Favorite;

    #endregion


    #region Class Constructor
    public Airline()
    {
    }
    #endregion

    #region public Properties
    public string Code
    {
      get { return m_Code; }
      set { m_Code = value; }
    }

    public string Name
    {
      get { return m_Name; }
      set { m_Name = value; }
    }

    public string CallSign
    {
      get { return m_CallSign; }
      set { m_CallSign = value; }
    }

    public string Country
    {
      get { return m_Country; }
      set { m_Country = value; }
    }

    public bool Favorite
    {
      get { return m_Favorite; }
      set { m_Favorite = value; }
    }

    public string DisplayName
    {
      // Joins code and name with a dash. For example, Code "AB" and Name "Alpha" give "AB -
      // Alpha", and a null part becomes empty text.
      get { return Code + " - " + Name; }
    }
    #endregion

    #region Methodes

    public string ToCSV()
    { 
      // Fields go out in a fixed order. Only CallSign passes through CSVHelper.wrap, and Favorite
      // is written as True or False.
      return Code + ";" + Name + ";" + Data.CSVHelper.wrap(CallSign) + ";" + Country + ";" + Favorite.ToString();
    }

    #endregion
  }
}
