using System;using System.Collections;using TMPro;using UnityEngine;using UnityEngine.UI;namespace Assessmnets.ROM{    public enum TaskState    {        Future,        Active,        Past    }}
