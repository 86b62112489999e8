/*
 * Converts annotation data between the session model and JsonUtility-serializable form. Each drawn
 * line becomes a JsonLine holding only its point list, and text boxes are carried across as they
 * are. On load, every line is rebuilt from its points with black as its colour, so line colour
 * does not survive a save and load. JsonSessionSerialization calls these converters for its
 * annotation reads and writes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Lorsavo.LorveVio.MLC.Annotation;
using Lorsavo.LorveVio.MLC.Annotation.TextBoxManager;

namespace Lorsavo.LorveVio.MLC.Session.Json {
	[Serializable]
	public class JsonLine {

		public List<Vector2> Points;

		public JsonLine() {
		}
	}

	[Serializable]
	public class JsonSessionAnnotationData {
		public string Id;
		public string ScreenshotId;
		public string AnnotatedScreenId;
		public List<JsonLine> Lines;
		public List<TextBoxData> TextBoxes;
		public JsonSessionAnnotationData() {
		}

		public static JsonSessionAnnotationData ConvertToJson(SessionAnnotationData sessionAnnotation) {
			JsonSessionAnnotationData jsonSessionAnnotation = new JsonSessionAnnotationData();

			jsonSessionAnnotation.Id = sessionAnnotation.Id;
			jsonSessionAnnotation.ScreenshotId = sessionAnnotation.ScreenshotId;
			jsonSessionAnnotation.AnnotatedScreenId = sessionAnnotation.AnnotatedScreenId;

			// A new list is built so the JSON object holds exactly one JsonLine per source line,
			// in the same order.
			jsonSessionAnnotation.Lines = new List<JsonLine>();
			foreach (AnnotationLine sessionLine in sessionAnnotation.AnnotationData.Lines) {


				JsonLine jsonLine = new JsonLine();
				jsonLine.Points = sessionLine.points;
				jsonSessionAnnotation.Lines.Add(jsonLine);
			}

			// TextBoxData is written directly, so its serializable fields decide what JsonUtility
			// stores for each text box.
			jsonSessionAnnotation.TextBoxes = sessionAnnotation.AnnotationData.TextBoxes;

			return jsonSessionAnnotation;
		}

		public static SessionAnnotationData ConvertFromJson(JsonSessionAnnotationData jsonSessionAnnotation) {
			// The id can only be set through this constructor, because SessionAnnotationData has a
			// private Id setter.
			SessionAnnotationData sessionAnnotation = new SessionAnnotationData(jsonSessionAnnotation.Id);

			sessionAnnotation.ScreenshotId = jsonSessionAnnotation.ScreenshotId;
			sessionAnnotation.AnnotatedScreenId = jsonSessionAnnotation.AnnotatedScreenId;

			sessionAnnotation.AnnotationData = new Annotation.AnnotationData();
			sessionAnnotation.AnnotationData.Lines = new List<AnnotationLine>();
			// A null Lines list makes this loop throw a NullReferenceException.
			foreach (JsonLine jsonLine in jsonSessionAnnotation.Lines) {
				// Colour is not stored, so every loaded line is black regardless of how it was
				// drawn.
				sessionAnnotation.AnnotationData.Lines.Add(new AnnotationLine(jsonLine.Points, Color.black));
			}

			sessionAnnotation.AnnotationData.TextBoxes = jsonSessionAnnotation.TextBoxes;

			return sessionAnnotation;
		}
	}
}
