/*
 * Declares storage for soil nutrition records. Insert returns the created record, including its
 * type and polygons. Update takes neither of those, so through this interface they are set only on
 * Insert.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Criteria;

namespace _torveRen.Data.Interfaces.General;

public interface ISoilNutrition
{
    SoilNutrition Insert(string userId, string areaId, string areaName, string imageId,
        EnumSoilNutritionType nutritionType, SoilNutritionCrop crop, List<SoilNutritionPolygon> polygons,
        string description);

    void Update(string soilNutritionId, string areaId, string areaName, string imageId,
        SoilNutritionCrop crop, string description);

    void Delete(string soilNutritionId);
    List<SoilNutrition> GetAll(string userId);
    SoilNutrition GetSoilNutrition(string soilNutritionId);
}
