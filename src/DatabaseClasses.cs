/*
 * Plain data holders with no behaviour: Clinician groups identity, institution and login strings,
 * and Measurement pairs an assessment type, stored as an int, with a date string and an array of
 * float results.
 */
using System.Security;
using System.Security.Cryptography;
using UnityEngine;

#region Clinician

public class Clinician
{
    public string id, name, surname, title, instution, username, password;

    public Clinician() { }

    public Clinician(string id, string name, string surname, string title, string instution, string username, string password)
    {
        this.id = id;
        this.name = name;
        this.password = password;
        this.surname = surname;
        this.title = title;
        this.instution = instution;
        this.username = username;
        this.password = password;
    }
}
#endregion Clinician

public class Measurement
{
    public int type;
    public string date;
    public float[] measurementData;


    public Measurement(int type, string date, float[] measurementData)
    {
        this.type = type;
        this.date = date;
        this.measurementData = measurementData;
    }

    /// <summary>
    /// Casting the Assessments enum to int gives the same stored form as the int constructor, so
    /// both build equal objects.
    /// </summary>
    public Measurement(Assessments type, string date, float[] measurementData)
    {
        this.type = (int)type;
        this.date = date;
        this.measurementData = measurementData;
    }
}
