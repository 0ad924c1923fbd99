/*
 * Builds the outline GameObject for one answer chip, a set of integer grid cells. GetOutline walks
 * each cell, and for every side with no neighbouring cell it records the cell edge at ±0.5 as a
 * segment and renders an outline strip inset toward the cell. AddJoints then finds pairs of
 * segments that share an endpoint and places a straight or corner joint piece there. The first
 * child of each rendered piece is added to the caller's dictionary with its Chip.OutlineType.
 * segments is recreated on each GetOutline call, and AddJoints reads it, so the outlines must be
 * added first.
 */
using UnityEngine;
using System.Collections.Generic;

public class OutlineHelper
{
    private const float CHIP_CORNER_SIZE = 0.24f;
    private const float CHIP_OUTLINE_SIZE = 0.8f;
    private const float CHIP_LINEJOINT_SIZE = 0.5f;
    private const float CHIP_OUTLINE_OFFSET = 0.03f;

    private const float EPS = 0.01f;

    /// <summary>
    /// The order matters: the loop in GetOutline casts 0 to 3 to Right, Left, Top and Bottom.
    /// </summary>
    private enum OutLinePlace
    {
        Right, Left, Top, Bottom
    }

    private enum JointPlace
    {
        TR, TL, BR, BL
    }
    private enum JointType
    {
        Line, InnerCorner, OuterCorner
    }

    class Segment
    {
        public Vector2 point1;
        public Vector2 point2;

        public override string ToString()
        {
            return string.Format("p1 = {0};{1}; p2 = {2};{3}", point1.x, point1.y, point2.x, point2.y);
        }
    }

    private List<Segment> segments;
    private Level.AnswerChip answerChip;
    
    public OutlineHelper(Level.AnswerChip answerChip)
    {
        this.answerChip = answerChip;

    }

    public GameObject GetOutline(Dictionary<GameObject, Chip.OutlineType> outlines)
    {
        segments = new List<Segment>();

        GameObject tParent = new GameObject("Outline");
        foreach (IntPoint intPoint in answerChip)
        {
            for (int k =0; k<4; k++)
            {
                if (!HasNeighbour((OutLinePlace)k, intPoint))
                    AddOutline((OutLinePlace) k, outlines, tParent, intPoint);      
            }            
        }

        AddJoints(outlines, tParent);


        return tParent;
    }

    public void AddJoints (Dictionary<GameObject, Chip.OutlineType> outlines, GameObject outlineObj)
    {
        // Compares every pair of segments at all four endpoint pairings and calls AddJoint with
        // the shared vertex in the middle. For cell (0,0), the bottom edge (-0.5,-0.5)-(0.5,-0.5)
        // and the left edge (-0.5,-0.5)-(-0.5,0.5) share their first points, giving
        // AddJoint((0.5,-0.5), (-0.5,-0.5), (-0.5,0.5)).
        for (int i = 0; i < segments.Count-1; i++)
        {
            for (int j=i+1; j<segments.Count; j++)
            {
                if ((segments[i].point1 - segments[j].point1).magnitude < EPS)
                    AddJoint(segments[i].point2, segments[i].point1, segments[j].point2, outlines, outlineObj);
                if ((segments[i].point1 - segments[j].point2).magnitude < EPS)
                    AddJoint(segments[i].point2, segments[i].point1, segments[j].point1, outlines, outlineObj);
                if ((segments[i].point2 - segments[j].point1).magnitude < EPS)
                    AddJoint(segments[i].point1, segments[i].point2, segments[j].point2, outlines, outlineObj);
                if ((segments[i].point2 - segments[j].point2).magnitude < EPS)
                    AddJoint(segments[i].point1, segments[i].point2, segments[j].point1, outlines, outlineObj);
            }
        }
    }

    /// <summary>
    /// point2 is the shared vertex; point1 and point3 are the far ends of the two segments.
    /// </summary>
    public void AddJoint (Vector2 point1, Vector2 point2, Vector2 point3, Dictionary<GameObject, Chip.OutlineType> outlines, GameObject outlineObj)
    {
        GameObject joint;
        float dX = 0;
        float dY = 0;
        Vector3 dev = Vector3.zero;

        // Far ends at the same y mean two collinear horizontal edges, so a straight joint is used.
        // If a cell lies up and to the right of the vertex, the joint shifts 0.06 up; otherwise it
        // shifts 0.06 down, matching the 0.06 inset of the strips.
        if (Mathf.Abs(point1.y - point3.y) < EPS)
        {
            joint = RenderHelper.RenderPicture("LineJoint", ResourcesStorage.NormalLineJointTexture, new Vector3(CHIP_LINEJOINT_SIZE, 1f, 0.125f));
   
            foreach (IntPoint intPoint in answerChip)
            {
                if ((Mathf.Abs (intPoint.X - point2.x - 0.5f) < EPS) && (Mathf.Abs (intPoint.Y - point2.y - 0.5f) < EPS))
                {
                    dev = new Vector3(0f, 0.06f, 0f);
                    
                }
            }

            if (dev.magnitude < EPS)
                dev = new Vector3(0f, -0.06f, 0f);

            outlines.Add(joint.transform.GetChild(0).gameObject, Chip.OutlineType.LineJoint);
            
        } else if (Mathf.Abs(point1.x - point3.x) < EPS)
        {
            joint = RenderHelper.RenderPicture("LineJoint", ResourcesStorage.NormalLineJointTexture, new Vector3(CHIP_LINEJOINT_SIZE, 1f, 0.125f));
            // Collinear vertical edges use the same piece turned upright, shifted 0.06 right or
            // left by the same cell test.
            joint.transform.Rotate(Vector3.back, 90);
            foreach (IntPoint intPoint in answerChip)
            {
                if ((Mathf.Abs(intPoint.X - point2.x - 0.5f) < EPS) && (Mathf.Abs(intPoint.Y - point2.y - 0.5f) < EPS))
                {
                    dev = new Vector3(0.06f, 0f, 0f);
                }
            }

            if (dev.magnitude < EPS)
                dev = new Vector3(-0.06f, 0f, 0f);
            
            outlines.Add(joint.transform.GetChild(0).gameObject, Chip.OutlineType.LineJoint);
        } else
        {
            // Otherwise the edges meet at a right angle, and the quadrant the two arms point into
            // picks the rotation (270, 0, 90 or 180). IsPointOut tests whether the cell between
            // the arms is part of the chip; if it is, the corner shifts 0.12 on each axis toward
            // that cell, and if not it stays on the vertex. For vertex (0.5,0.5) with ends
            // (0.5,-0.5) and (1.5,0.5), cell (1,0) present gives an offset of (0.12,-0.12).
            joint = RenderHelper.RenderPicture("Corner Joint", ResourcesStorage.NormalCornerJointTexture, CHIP_CORNER_SIZE);
            if (((point1.y < point2.y) && (point3.x > point2.x)) || ((point3.y < point2.y ) && (point1.x > point2.x)))
            {
                
                joint.transform.Rotate (Vector3.back, 270);
                if (IsPointOut(point2, point1, point3))
                {
                    dX = CHIP_CORNER_SIZE * 0.5f;
                    dY = -CHIP_CORNER_SIZE * 0.5f;
                }                    
            }
            
            if (((point1.x < point2.x) && (point3.y < point2.y)) || ((point3.x < point2.x )&& (point1.y < point2.y)))
            {
                if (IsPointOut(point2, point1, point3))
                {
                    dX = -CHIP_CORNER_SIZE * 0.5f;
                    dY = -CHIP_CORNER_SIZE * 0.5f;
                }
            }

            if (((point1.x < point2.x) && (point3.y > point2.y)) || ((point3.x < point2.x )&& (point1.y > point2.y)))
            {
                joint.transform.Rotate(Vector3.back, 90);
                if (IsPointOut(point2, point1, point3))
                {
                    dX = -CHIP_CORNER_SIZE * 0.5f;
                    dY = CHIP_CORNER_SIZE * 0.5f;
                }
            }
            
            if (((point1.x > point2.x) && (point3.y > point2.y)) || ((point3.x > point2.x )&& (point1.y > point2.y)))
            {
                joint.transform.Rotate(Vector3.back, 180);
                if (IsPointOut(point2, point1, point3))
                {
                    dX = CHIP_CORNER_SIZE * 0.5f;
                    dY = CHIP_CORNER_SIZE * 0.5f;
                }
                
            }

            outlines.Add(joint.transform.GetChild(0).gameObject, Chip.OutlineType.CornerJoint);
            
        }

        joint.transform.parent = outlineObj.transform;
        // The joint's final position is the vertex plus the corner shift or the straight-joint
        // shift.
        joint.transform.localPosition = new Vector3(point2.x + dX, point2.y + dY, 0) + dev;
    }

    /// <summary>
    /// True when a chip cell's centre lies at the midpoint of the two far ends, which is the centre
    /// of the cell enclosed by the corner's arms.
    /// </summary>
    public bool IsPointOut (Vector2 cornerPoint, Vector2 point1, Vector2 point2 )
    {
        Vector2 middlePoint = (point1 + point2) / 2;
        
        foreach (IntPoint point in answerChip)
        {
            Vector2 answerPoint = new Vector2(point.X, point.Y);
            Vector2 vector = answerPoint - middlePoint;
            
            if (vector.magnitude < EPS)
                return true;
        }

        return false;
    }

    private bool HasNeighbour (OutLinePlace outLinePlace, IntPoint intPoint)
    {
        int xOffset = outLinePlace == OutLinePlace.Left ? -1 : (outLinePlace == OutLinePlace.Right ? 1 : 0);
        int yOffset = outLinePlace == OutLinePlace.Bottom ? -1 : (outLinePlace == OutLinePlace.Top ? 1 : 0);
        // A linear search over the chip's cells; any match means the side is shared with another
        // cell and gets no outline.
        return answerChip.FindAll(p => { return ((p.X == (intPoint.X + xOffset)) && (p.Y == (intPoint.Y + yOffset))); }).Count != 0;
    } 

    private void AddOutline (OutLinePlace outLinePlace, Dictionary<GameObject, Chip.OutlineType> outlines, GameObject tParent, IntPoint point)
    {
        // The edge lies half a cell from the centre on the chosen side, and the recorded segment
        // spans the whole side of the cell.
        float dX = outLinePlace == OutLinePlace.Left ? -0.5f : (outLinePlace == OutLinePlace.Right ? 0.5f : 0f);
        float dY = outLinePlace == OutLinePlace.Bottom ? -0.5f : (outLinePlace == OutLinePlace.Top ? 0.5f : 0f);

        Vector2 point1 = Vector2.zero;
        Vector2 point2 = Vector2.zero;

        if ((outLinePlace == OutLinePlace.Left) || (outLinePlace == OutLinePlace.Right))
        {
            point1 = new Vector2(point.X + dX, point.Y-0.5f);
            point2 = new Vector2(point.X + dX, point.Y+0.5f);
        } else
        {
            point1 = new Vector2(point.X-0.5f, point.Y + dY );
            point2 = new Vector2(point.X+0.5f, point.Y + dY);
        }
        
        segments.Add(new Segment() { point1 = point1, point2 = point2 }); 

        // The strip is drawn 0.06 in toward the cell centre, while the segment stays on the exact
        // edge. For the right side of cell (2,3), the segment is x = 2.5 from y 2.5 to 3.5, and
        // the strip is centred at (2.44, 3).
        if (dX > 0)
            dX -= 0.06f;
        else if (dX < 0)
            dX += 0.06f;

        if (dY > 0)
            dY -= 0.06f;
        else if (dY < 0)
            dY += 0.06f;

        GameObject outline = RenderHelper.RenderPicture("Outline", ResourcesStorage.NormalOutlineTexture, new Vector3(CHIP_OUTLINE_SIZE, 1f, 0.13333334f));
        
        // The strip texture is horizontal, so left and right edges are rotated a quarter turn.
        if (outLinePlace == OutLinePlace.Left || outLinePlace == OutLinePlace.Right)        
            outline.transform.Rotate(Vector3.back, 90);

        outline.transform.parent = tParent.transform;
        outline.transform.localPosition = new Vector3(point.X + dX, point.Y + dY, -0.01f);

        outlines.Add(outline.transform.GetChild(0).gameObject, Chip.OutlineType.Line);
    }
}
