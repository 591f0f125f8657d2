/// <summary>
/// Groups enum constants for one layer and its IN and OUT entries.
/// </summary>
public class psAirCurrent_Controller {
  public enum LayerIndex {
    Base_Layer = 0,
  };
  public enum Base_Layer {
    MECpsAirCurrentIN = -1598882841,
    MECpsAirCurrentOUT = 762382440,
  };
}
